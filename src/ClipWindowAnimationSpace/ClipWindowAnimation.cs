/*
 * Builds clip regions for WPF elements in two separate ways. AddRectangle and AddPathGeometry each
 * union a new shape into one accumulated PathGeometry, which getPathGeometry returns.
 * MakeCircleAnimation instead sets a circular clip on the element that grows from its centre until
 * the whole element is uncovered, then raises AnimationCompleted when its clock finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ClipWindowAnimationSpace
{
    public class ClipWindowAnimation
    {
        /********添加矩形或者路径***********/
        public List<RectangleGeometry> listGeometry = new List<RectangleGeometry>();
        /// <summary>
        /// Running union of every added shape; it starts empty, so the first Combine yields just
        /// that shape.
        /// </summary>
        private PathGeometry pathGeometry_ = new PathGeometry();
        public void AddRectangle(double left,double top,double width,double height)
        {
            RectangleGeometry rectangleG_ = new RectangleGeometry(new Rect() { X = left, Y = top, Width = width, Height = height });
            listGeometry.Add(rectangleG_);
            // Combine returns a new geometry, so the field is replaced rather than modified; the
            // null transform leaves coordinates as given.
            pathGeometry_ = Geometry.Combine(pathGeometry_, rectangleG_, GeometryCombineMode.Union, null);
        }
        public void AddPathGeometry(Point p1,Point p2,Point p3,Point p4)
        {
            PathGeometry geometry = new PathGeometry();
            PathFigure figure = new PathFigure();
            figure.StartPoint = p1;
            figure.Segments.Add(new LineSegment(p2, true));
            figure.Segments.Add(new LineSegment(p3, true));
            figure.Segments.Add(new LineSegment(p4, true));
            // The closing segment back to p1 makes a quadrilateral from the four points, taken in
            // order.
            figure.Segments.Add(new LineSegment(p1, true));
            geometry.Figures.Add(figure);
            pathGeometry_ = Geometry.Combine(pathGeometry_, geometry, GeometryCombineMode.Union, null);
        }
        public PathGeometry getPathGeometry()
        {
            return pathGeometry_;
        }
        /*********动画结束COMPLETE执行的函数**********/
        public event Action AnimationCompleted;

        /************制造动画**********/
        public void MakeCircleAnimation(FrameworkElement animatedElement, double width, double height, TimeSpan timeSpan)
        {
            EllipseGeometry ellipseG = new EllipseGeometry();
            ellipseG.RadiusX = 0;
            ellipseG.RadiusY = 0;
            var Ux = width / 2;
            var Uy = height / 2;
            ellipseG.Center = new Point(Ux, Uy);
            // The clip starts with zero radii, so the element is hidden until the animation grows
            // the circle.
            animatedElement.Clip = ellipseG;

            double deltaX = width / 2;
            double deltaY = height / 2;
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = 0;
            // The end radius is half the diagonal so the circle reaches the corners; for 800 by
            // 600, deltaX 400 and deltaY 300 give 500.
            doubleAnimation.To = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);

            doubleAnimation.Duration = new Duration(timeSpan);
            // One clock drives both radii, so the clip stays a circle and Completed is raised once.
            AnimationClock clock = doubleAnimation.CreateClock();
            clock.Completed += doubleAnimation_Completed;
            ellipseG.ApplyAnimationClock(EllipseGeometry.RadiusXProperty, clock);
            ellipseG.ApplyAnimationClock(EllipseGeometry.RadiusYProperty, clock);
        }
        private void doubleAnimation_Completed(object sender, EventArgs e)
        {
            if (AnimationCompleted != null)
            {
                AnimationCompleted();
            }
        }


    }
}
