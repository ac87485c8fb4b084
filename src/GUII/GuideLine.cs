/*
 * Dashed guide segment between two points; each draw call adds a new WPF Line to the given canvas,
 * and clearing old lines is left to the caller.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;

using XSpliteS.Model;

namespace XSpliteS.GUII {
    public class GuideLine{
        public Vec2 start, end;

        public GuideLine(Vec2 start, Vec2 end) {
            this.start = start;
            this.end = end;
        }

        public void draw(Canvas context, Color clr, double scale) {
            SolidColorBrush       scb = new SolidColorBrush(clr);       
            Line                   la = new Line();
            DoubleCollection guideDash = new DoubleCollection();

            la.X1 = start.x;
            la.Y1 = start.y;
            la.X2 =   end.x;
            la.Y2 =   end.y;
            la.Stroke = scb;
            // Thickness is divided by scale so the stroke stays one unit wide when the canvas is
            // shown at that scale; at scale 2 it is 0.5.
            la.StrokeThickness = 1 / scale;
            // Dash and gap lengths are multiples of the stroke thickness, so the 6-on, 6-off
            // pattern scales with it.
            guideDash.Add(6);
            guideDash.Add(6);
            la.StrokeDashArray = guideDash;
            la.StrokeDashCap = PenLineCap.Round;
            la.StrokeStartLineCap = PenLineCap.Round;
            la.StrokeEndLineCap = PenLineCap.Round;

            context.Children.Add(la);
        }
    }
}
