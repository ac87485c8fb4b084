/*
 * WPF shapes that draw a line with a filled triangular head; CurveArrow swaps the straight shaft
 * for a quadratic curve. DefiningGeometry builds one StreamGeometry of two figures: the open shaft
 * from (X1,Y1), then a closed, filled head. The head's axis is the direction that DrawShaft
 * returns, so a subclass only draws its shaft and reports its direction at the end point. All six
 * values are dependency properties, and changing any of them re-measures and re-renders the shape.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace XSpliteS.UContrl
{
    /// <summary>
    /// 带箭头的直线: a shaft from (X1,Y1) to (X2,Y2) and a head of HeadLength by HeadWidth at (X2,Y2).
    /// </summary>
    public class ArrowLine : Shape
    {
        public static readonly DependencyProperty X1Property = Register("X1", 0.0);
        public static readonly DependencyProperty Y1Property = Register("Y1", 0.0);
        public static readonly DependencyProperty X2Property = Register("X2", 0.0);
        public static readonly DependencyProperty Y2Property = Register("Y2", 0.0);
        public static readonly DependencyProperty HeadWidthProperty = Register("HeadWidth", 6.0);
        public static readonly DependencyProperty HeadLengthProperty = Register("HeadLength", 6.0);

        /// <summary>
        /// AffectsMeasure as well as AffectsRender, because moving a point changes the shape's
        /// bounds, not just its pixels.
        /// </summary>
        protected static DependencyProperty Register(string name, double value)
        {
            return DependencyProperty.Register(name, typeof(double), typeof(ArrowLine),
                new FrameworkPropertyMetadata(value, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
        }

        public double X1 { get { return (double)GetValue(X1Property); } set { SetValue(X1Property, value); } }
        public double Y1 { get { return (double)GetValue(Y1Property); } set { SetValue(Y1Property, value); } }
        public double X2 { get { return (double)GetValue(X2Property); } set { SetValue(X2Property, value); } }
        public double Y2 { get { return (double)GetValue(Y2Property); } set { SetValue(Y2Property, value); } }
        public double HeadWidth { get { return (double)GetValue(HeadWidthProperty); } set { SetValue(HeadWidthProperty, value); } }
        public double HeadLength { get { return (double)GetValue(HeadLengthProperty); } set { SetValue(HeadLengthProperty, value); } }

        protected override Geometry DefiningGeometry
        {
            get
            {
                // A new geometry is built on every read, from the current property values.
                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext context = geometry.Open())
                {
                    Point start = new Point(X1, Y1);
                    Point end = new Point(X2, Y2);
                    // Neither filled nor closed, so the shaft stays a bare line.
                    context.BeginFigure(start, false, false);
                    Vector dir = DrawShaft(context, start, end);
                    DrawHead(context, end, dir);
                }
                // A frozen geometry can no longer change, so WPF can draw it without tracking
                // changes.
                geometry.Freeze();
                return geometry;
            }
        }

        /// <summary>
        /// Draws the shaft and returns the direction in which it arrives at end.
        /// </summary>
        protected virtual Vector DrawShaft(StreamGeometryContext context, Point start, Point end)
        {
            context.LineTo(end, true, true);
            return end - start;
        }

        private void DrawHead(StreamGeometryContext context, Point end, Vector dir)
        {
            // A zero vector, for example when start equals end, cannot be normalized, so no head
            // is drawn.
            if (dir.Length == 0)
            {
                return;
            }
            dir.Normalize();
            // The unit direction turned a quarter. With end (10,0), dir (1,0) and both sizes 6,
            // back is (4,0) and the corners are (4,3) and (4,-3).
            Vector normal = new Vector(-dir.Y, dir.X);
            Point back = end - dir * HeadLength;
            // Filled and closed, so the triangle is solid and its third side returns to this first
            // corner.
            context.BeginFigure(back + normal * (HeadWidth / 2), true, true);
            context.LineTo(end, true, true);
            context.LineTo(back - normal * (HeadWidth / 2), true, true);
        }
    }

    /// <summary>
    /// 曲线箭头: the shaft bows to one side of the straight line, a quarter of its length away.
    /// </summary>
    public class CurveArrow : ArrowLine
    {
        protected override Vector DrawShaft(StreamGeometryContext context, Point start, Point end)
        {
            Vector chord = end - start;
            // The control point is the midpoint plus the chord turned a quarter and divided by
            // four. From (0,0) to (8,0) that gives (4,2), and the curve passes (4,1) at its
            // middle.
            Point control = start + chord / 2 + new Vector(-chord.Y, chord.X) / 4;
            context.QuadraticBezierTo(control, end, true, true);
            // A quadratic Bezier leaves its end along end minus control, here (4,-2), so the head
            // lines up with the curve.
            return end - control;
        }
    }
}
