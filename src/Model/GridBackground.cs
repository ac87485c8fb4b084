/*
 * Draws a background grid of WPF Line shapes onto a Canvas in world coordinates and supplies grid
 * sizes for snapping. drawGrid turns the camera position, canvas size and scale into visible
 * bounds. It then draws, through drawLines, every spacing tier of the chosen unit system whose
 * dim2 threshold is below the scale, and adds the two axes. getSmallestDisplayedGridSize walks the
 * same tier list and stops at the first tier drawn, and getSnapToGridOffset rounds a position to
 * that size. These methods only append children to the canvas and never remove existing ones.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Shapes;
using System.Windows;

namespace XSpliteS.Model
{

    public class GridBackground
    {
        #region fileds
        /// <summary>
        /// Scale-bar steps for drawScale, largest first: each pairs a length in millimetres with
        /// its label.
        /// </summary>
        private List<divisions> divisionsMillimetres = new List<divisions>();
        /// <summary>
        /// Inch steps are also measured in millimetres at 25.4 per inch: 2540 is 100 inches and
        /// 6.35 is a quarter inch.
        /// </summary>
        private List<divisions> divisionsInches = new List<divisions>();
        /// <summary>
        /// Grid tiers returned by getGridLines. drawGrid uses each entry's dim1 as the line
        /// spacing, dim2 as the scale it must exceed and color as 0xRRGGBB.
        /// </summary>
        private List<divisions3> gridLinesMillimetres = new List<divisions3>();
        /// <summary>
        /// Inch tiers of the same kind.
        /// </summary>
        private List<divisions3> gridLinesInches = new List<divisions3>();
        #endregion

        public GridBackground()
        {
            this.divisionsMillimetres.Add(new divisions(2000, "2 m"));
            this.divisionsMillimetres.Add(new divisions(1000, "1 m"));
            this.divisionsMillimetres.Add(new divisions(500, "500 mm"));
            this.divisionsMillimetres.Add(new divisions(200, "200 mm"));
            this.divisionsMillimetres.Add(new divisions(100, "100 mm"));
            this.divisionsMillimetres.Add(new divisions(50, "50 mm"));
            this.divisionsMillimetres.Add(new divisions(20, "20 mm"));
            this.divisionsMillimetres.Add(new divisions(10, "10 mm"));
            this.divisionsMillimetres.Add(new divisions(5, "5 mm"));

            this.divisionsInches.Add(new divisions(2540, "100 \""));
            this.divisionsInches.Add(new divisions(1270, "50 \""));
            this.divisionsInches.Add(new divisions(508, "20 \""));
            this.divisionsInches.Add(new divisions(254, "10 \""));
            this.divisionsInches.Add(new divisions(127, "5 \""));
            this.divisionsInches.Add(new divisions(50.8, "2 \""));
            this.divisionsInches.Add(new divisions(25.4, "1 \""));
            this.divisionsInches.Add(new divisions(12.7, "1/2 \""));
            this.divisionsInches.Add(new divisions(6.35, "1/4 \""));

            // List order matters, because getSmallestDisplayedGridSize returns the first
            // qualifying entry.
            this.gridLinesMillimetres.Add(new divisions3(10, 1, 0xeeeeee));
            this.gridLinesMillimetres.Add(new divisions3(100, 1d/10d, 0xbbbbbb));
            this.gridLinesMillimetres.Add(new divisions3(1000, 1d/100d, 0x888888));
            this.gridLinesMillimetres.Add(new divisions3(10000, 1d / 1000d, 0x555555));

            this.gridLinesInches.Add(new divisions3(12.7, 1, 0xefefef));
            this.gridLinesInches.Add(new divisions3(127, 1d/10d, 0xcfcfcf));
            this.gridLinesInches.Add(new divisions3(1270, 0, 0x6f6f6f));
        }

        public void drawLines2(Canvas context, double left, double right, double top, double bottom, double scale, double lineSpacing, uint color)
        {
            DrawingVisual dv = new DrawingVisual();
            DrawingContext dc = dv.RenderOpen();
            int startX = (int)Math.Ceiling(left / lineSpacing);
            int endX = (int)Math.Floor(right / lineSpacing);
            byte red = (byte)((color >> 16) & 0xFF);
            byte green = (byte)((color >> 8) & 0xFF);
            byte blue = (byte)(color & 0xFF);
            Color color1 = Color.FromArgb(0xFF, red, green, blue);
            SolidColorBrush brush = new SolidColorBrush(color1);
            SolidColorBrush brush1 = Brushes.Red;
            Pen pen = new Pen(brush1, 10);
            Point p1 = new Point(), p2 = new Point();
            for (int i = startX; i <= endX; i++)
            {
                if (i != 0)
                {
                    int values = (int)(i * lineSpacing);
                    Line line = new Line();
                    line.X1 = values;
                    line.Y1 = top;
                    line.X2 = values;
                    line.Y2 = bottom;
                    line.Stroke = brush;
                    line.StrokeThickness = 1 / scale;
                    p1.X = values; p1.Y = top; p2.X = values; p2.Y = bottom;
                    dc.DrawLine(pen, p1, p2);
                }
            }
            dc.Close();
        }
        /// <summary>
        /// Draws vertical lines at each nonzero multiple of lineSpacing between left and right,
        /// spanning top to bottom. It then draws horizontal lines at each nonzero multiple between
        /// top and bottom, spanning left to right.
        /// </summary>
        public void drawLines(Canvas context, double left, double right, double top, double bottom, double scale, double lineSpacing, uint color)
        {
            // Ceiling and Floor pick the multiples inside the bounds. Left -25, right 42 and
            // spacing 10 give startX -2 and endX 4, so lines fall at -20, -10, 10, 20, 30 and 40.
            int startX = (int)Math.Ceiling(left / lineSpacing);
            int endX = (int)Math.Floor(right / lineSpacing);
            int startY = (int)Math.Ceiling(top / lineSpacing);
            int endY = (int)Math.Floor(bottom / lineSpacing);
            // Splits 0xRRGGBB into bytes with an opaque alpha; 0xbbbbbb gives red, green and blue
            // of 0xBB each.
            byte red = (byte)((color >> 16) & 0xFF);
            byte green = (byte)((color >> 8) & 0xFF);
            byte blue = (byte)(color & 0xFF);
            Color color1 = Color.FromArgb(0xFF, red, green, blue);
            SolidColorBrush brush = new SolidColorBrush(color1);
            for (int i = startX; i <= endX; i++)
            {
                // Index 0 is skipped because drawGrid draws the axis there itself.
                if (i != 0)
                {
                    // Vertical positions are kept as they are, as the horizontal ones below: with
                    // spacing 12.7, i = 3 gives 38.1.
                    double values = (double)(i * lineSpacing);
                    Line line = new Line();
                    line.X1 = values;
                    line.Y1 = top;
                    line.X2 = values;
                    line.Y2 = bottom;
                    line.Stroke = brush;
                    // The stroke is 1/scale units thick, so it narrows as scale grows; at scale 4
                    // it is 0.25.
                    line.StrokeThickness = 1 / scale;
                    context.Children.Add(line);
                }
            }
            for (int i = startY; i <= endY; i++)
            {
                if (i != 0)
                {
                    double values = (double)(i * lineSpacing);
                    Line line = new Line();

                    line.X1 = left;
                    line.Y1 = values;
                    line.X2 = right;
                    line.Y2 = values;

                    line.Stroke = brush;
                    line.StrokeThickness = 1 / scale;
                    context.Children.Add(line);
                }
            }
        }
        /// <summary>
        /// Covers the bounds with two families of 45-degree lines spaced lineSpacing apart along
        /// the edges. The first family runs from the top edge down to the left edge, and the second
        /// from the top edge down to the right edge. Every end point is slid along its own line
        /// until it lies on the bounds.
        /// </summary>
        public void drawAngleLines(Canvas context, double left, double right, double top, double bottom, double scale, double lineSpacing, uint color)
        {
            int startX = (int)Math.Ceiling(left / lineSpacing);
            int endX = (int)Math.Floor(right / lineSpacing);
            int startY = (int)Math.Ceiling(top / lineSpacing);
            int endY = (int)Math.Floor(bottom / lineSpacing);
            byte red = (byte)((color >> 16) & 0xFF);
            byte green = (byte)((color >> 8) & 0xFF);
            byte blue = (byte)(color & 0xFF);
            Color color1 = Color.FromArgb(0xFF, red, green, blue);
            SolidColorBrush brush = new SolidColorBrush(color1);
            double XDiff = (endX - startX) * lineSpacing;
            double YDiff = (endY - startY) * lineSpacing;
            double longestDiff = XDiff > YDiff ? XDiff : YDiff;
            // a/l reduces to 2·longestDiff/lineSpacing, since sin²(π/4) is 1/2; longestDiff 100
            // and spacing 10 give about 20 lines per family.
            double a = longestDiff / Math.Sin(Math.PI/4);
            double l = lineSpacing * Math.Sin(Math.PI / 4);
            int num = (int)(Math.Floor(a/l));
            double baseX = startX * lineSpacing;
            double baseY = startY * lineSpacing;
            for (int i = 0; i <= num; i++)
            {
               
                    // Line i joins the point i spacings right of the grid-aligned top-left corner
                    // with the point i spacings below it, a slope of 45 degrees.
                    double from_x = baseX + lineSpacing * i;
                    double from_y = startY * lineSpacing;
                    double to_x = startX * lineSpacing;
                    double to_y = baseY + lineSpacing * i;
                    // When the aligned corner lies inside the bounds, an end is moved up and
                    // right, or down and left, by the same gap. It then reaches the edge without
                    // changing the angle.
                    if ((startY * lineSpacing) > top)
                    {
                        from_x += (startY * lineSpacing) - top;
                        from_y = top;
                    }
                    if ((startX * lineSpacing) > left)
                    {
                        to_y += (startX * lineSpacing) - left;
                        to_x = left;
                    }

                    // Ends that pass the right or bottom edge are pulled back along the line onto
                    // that edge.
                    if (from_x > right)
                    {
                        from_y += from_x - right;
                        from_x = right;
                    }
                    if (to_y > bottom)
                    {
                        to_x += to_y - bottom;
                        to_y = bottom;
                    }
                    Line line = new Line();
                    line.X1 = from_x;
                    line.Y1 = from_y;
                    line.X2 = to_x;
                    line.Y2 = to_y;
                    line.Stroke = brush;
                    line.StrokeThickness = 1 / scale;
                    context.Children.Add(line);
            }

            // The second family starts from the aligned top-right corner and mirrors the x
            // offsets, so its lines fall toward the right.
            baseX = endX * lineSpacing;
            for (int i = 0; i <= num; i++)
            {
                double from_x = baseX - lineSpacing * i;
                double from_y = startY * lineSpacing;
                double to_x = endX * lineSpacing;
                double to_y = baseY + lineSpacing * i;
                if ((startY * lineSpacing) > top)
                {
                    from_x -= (startY * lineSpacing) - top;
                    from_y = top;
                }
                if ((endX * lineSpacing) < right)
                {
                    to_y += right - (endX * lineSpacing);
                    to_x = right;
                }

                if (from_x < left)
                {
                    from_y += left - from_x;
                    from_x = left;
                }
                if (to_y > bottom)
                {
                    to_x -= to_y - bottom;
                    to_y = bottom;
                }
                Line line = new Line();
                line.X1 = from_x;
                line.Y1 = from_y;
                line.X2 = to_x;
                line.Y2 = to_y;
                line.Stroke = brush;
                line.StrokeThickness = 1 / scale;
                context.Children.Add(line);
            }
        }
        public void drawGrid(Canvas context, double width, double height, Vec2 cameraPos, double scale, Units units)
        {
            // Bounds are the canvas extent converted to world units around the camera and
            // truncated to int. Width 800, scale 2 and camera x 100 give left -100 and right 300.
            int left = (int)(cameraPos.x - (width / (2 * scale)));
            int right = (int)(cameraPos.x + (width / (2 * scale)));
            int top = (int)(cameraPos.y - (height / (2 * scale)));
            int bottom = (int)(cameraPos.y + (height / (2 * scale)));
           List<divisions3> gridLines = this.getGridLines(units);
            for (int i = 0; i < gridLines.Count; i++)
            {
                divisions3 divisions3 = gridLines[i];
                // Every tier whose dim2 is below the scale is drawn, so a higher scale passes more
                // thresholds and draws more tiers.
                if (scale > divisions3.dim2)
                {
                    drawLines(context, left, right, top, bottom, scale, divisions3.dim1, divisions3.color);
                }
            }

            // The axes are added last so they sit above the grid lines; at 2/scale they are twice
            // as thick.
            Line line = new Line();
            line.X1 = 0;
            line.Y1 = top;
            line.X2 = 0;
            line.Y2 = bottom;
            line.Stroke = Brushes.Black;
            line.StrokeThickness = 2 / scale;
            context.Children.Add(line);

            line = new Line();
            line.X1 = left;
            line.Y1 = 0;
            line.X2 = right;
            line.Y2 = 0;
            line.Stroke = Brushes.Black;
            line.StrokeThickness = 2 / scale;
            context.Children.Add(line);
        }
        public void drawScale(Canvas context, double width, double height, double scale, Units units)
        {
            double minWidthMM = 150;
            List<divisions> divisions=new List<divisions>();
            
         	switch (units) {
			case Units.Millimetres:
				divisions = divisionsMillimetres;
				break;
			case Units.Inches:
				divisions = divisionsInches;
				break;
		}
		// Walks the steps from largest down and stops at the first whose on-screen width dim·scale
		// falls below 150. At scale 0.2, 1000 mm gives 200 and the loop continues, then 500 mm
		// gives 100 and it stops. Units other than the two leave the list empty, so the loop does
		// not run.
		for (int i=0; i < divisions.Count; i++) {
			divisions division = divisions[i];
			double dim = division.dim;
			var value = division.value;
			double widthMM = dim * scale;
			if (widthMM < minWidthMM) {
				break;
			}
		}
        }
        public List<divisions3> getGridLines(Units units)
        {
            // Only Millimetres and Inches have tiers, and any other value returns null. drawGrid
            // and getSmallestDisplayedGridSize read Count from the result without a check, so they
            // need one of these two values.
            switch (units)
            {   
                case Units.Millimetres:
                    return this.gridLinesMillimetres;
                case Units.Inches:
                    return this.gridLinesInches;
            }
            return null;
        }
        /// <summary>
        /// Returns dim1 of the first tier in list order whose dim2 is below scale, or 0 when the
        /// scale passes no threshold.
        /// </summary>
        public double getSmallestDisplayedGridSize(double scale, Units units)
        {
            List<divisions3> gridLines = this.getGridLines(units);
            for (int i = 0; i < gridLines.Count; ++i)
            {
                divisions3 divisions3 = gridLines[i];
                if (scale > divisions3.dim2)
                {
                    return divisions3.dim1;
                }
            }
            return 0;
        }
        public Vec2 getSnapToGridOffset(Vec2 pos, double scale, Units units)
        {
            double size = this.getSmallestDisplayedGridSize(scale, units);
            Vec2 newPos = pos.clone();
            // Math.Round rounds halves to the even neighbour. With size 10, pos (23, -7) becomes
            // (20, -10), and 25 becomes 20, not 30.
            newPos.x = Math.Round(pos.x / size) * size;
            newPos.y = Math.Round(pos.y / size) * size;
            // subtract changes the clone, not pos, and the result is the move that snaps pos: (-3,
            // -3) in the example. A size of 0 makes the divisions infinite or NaN, so the offset
            // becomes NaN.
            return newPos.subtract(pos);
        }
    }
}
