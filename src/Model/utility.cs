using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO.Ports;

namespace XSpliteS.Model
{
    /// <summary>
    /// 各种辅助函数
    /// </summary>
    class utility
    {
        #region double
        // parse a string as a double
        public static double parseFloat(string value)
        {
            double inputBoxDouble;
            inputBoxDouble = (UtilityDll.MyDoubleParse(value));

            if (inputBoxDouble == double.NaN)
            {
                inputBoxDouble += 0d;
            }
            return inputBoxDouble;
        }

        // see if a and b are equal to a tolerance of 0.001
        public static bool floatEquals(double a, double b, double tolerance)
        {
            // The caller's tolerance is widened by 0.001 and the test is strict, so a tolerance of
            // 0 accepts only |a - b| < 0.001.
            tolerance += 0.001d;
            return Math.Abs(a - b) < tolerance;
        }

        #endregion
        // zoom the camera to a point (so the point doesn't move when the camera zooms in/out) by readjusting pos relative to the camera
        public static Vec2 getZoomToPointPos(Vec2 pos, Rect rect, double prevScale, double newScale, Vec2 cameraPos)
        {
            // get position of mouse as coord relative to the center of the screen
            Vec2 posFromScreenCenter = new Vec2(pos.x - (rect.Left + rect.Right) / 2, pos.y - (rect.Top + rect.Bottom) / 2);

            // calc the change in position from the screen center (in world coords)
            posFromScreenCenter.divide(prevScale);

            // get the ratio that subtracting newScale by prevScale will give you (newScale / prevScale), subtract 1 from it, and the result is how much you need to zoom in/out
            double zoomPercent = (prevScale / newScale) - 1;

            // calc where the camera needs to be so that there is no change in the mouse's position before and after zooming in/out
            posFromScreenCenter.multiply(zoomPercent);
            // The new camera is cameraPos - offset / prevScale * (prevScale / newScale - 1).
            // Example: with the cursor 100 px right of centre, prevScale 1 and newScale 2, the
            // factor is -0.5 and the camera moves 50 to the right. The world point under the
            // cursor stays at camera + 100 both before and after.
            return Vec2.difference(cameraPos, posFromScreenCenter);
        }

        // clamp value between a min and max
        public static double clamp(double value, double min, double max)
        {
            // If min exceeds max, the result is max.
            return Math.Min(Math.Max(value, min), max);
        }

        // convert absolute coords to world coords, given the camera's scale and position
        public static Vec2 clientToWorldCoordinates(double x, double y, double scale, Vec2 cameraPosition)
        {
            double worldClientWidth = 0;
            double worldClientHeight = 0;
            double offset_x = 0;
            double offset_y = 0;

            // The rectangle's origin is the offset of main_canvas_outer within its visual parent,
            // and its size is the actual size of mainCanvas. If mainCanvas is null the size is 0,
            // so the centre is that offset.
            System.Windows.Vector obj = System.Windows.Media.VisualTreeHelper.GetOffset(gui.main_canvas_outer);
            offset_x = obj.X;
            offset_y = obj.Y;

            if (gui.mainCanvas != null)
            {
                worldClientWidth = gui.mainCanvas.ActualWidth;
                worldClientHeight = gui.mainCanvas.ActualHeight;
            }

            Rect rect = new Rect(offset_x, offset_y, worldClientWidth, worldClientHeight);

            return utility.clientToWorld(new Vec2(x, y), rect, scale, cameraPosition);
        }

        // convert absolute coords to world coords, given the camera's scale and position (with a Rect, used internally)
        public static Vec2 clientToWorld(Vec2 pos, Rect rect, double scale, Vec2 cameraPos)
        {
            // get position of mouse as coord relative to the center of the screen
            Vec2 posFromScreenCenter = new Vec2(pos.x - (rect.Left + rect.Right) / 2, pos.y - (rect.Top + rect.Bottom) / 2);

            // calc the change in position from the screen center (in world coords)
            posFromScreenCenter.divide(scale);
            // Inverse of worldToClient. Example: rect (0,0,800,600) has centre (400,300); with
            // scale 2 and camera (10,10), client (500,300) maps to world (60,10).
            return posFromScreenCenter.add(cameraPos);
        }

        // convert world coords to absolute coords, given the camera's scale and position (with a Rect, used internally)
        public static Vec2 worldToClient(Vec2 pos, Rect rect, double scale, Vec2 cameraPos)
        {
            // get position from the camera's POV
            Vec2 posFromCameraPOV = Vec2.difference(pos, cameraPos);

            // get pos relative to screen center
            posFromCameraPOV.multiply(scale);

            // With the same numbers, world (60,10) maps back to client (500,300).
            return new Vec2(posFromCameraPOV.x + (rect.Left + rect.Right) / 2, posFromCameraPOV.y + (rect.Top + rect.Bottom) / 2);
        }

        // round a number to the given decimal places
        public static string customToFixed(double number,double decimalPlaces)
        {            
            // Floors at one extra digit, then rounds that digit off. For 1.2345 with 2 places:
            // 1234, then 123.4 rounds to 123, giving "1.23". Math.Round sends halves to even, and
            // ToString drops trailing zeros, so 1.5 gives "1.5".
            double tenpow = Math.Pow(10, decimalPlaces + 1);
            double floord = Math.Floor(number * tenpow);  
            return (Math.Round(floord / 10) * 10 / tenpow).ToString();
        }

        #region GCD 分数化简

        // Greatest common divisor, used to reduce fractions
        private static int gcd(int a, int b)
        {
            // Euclid's algorithm. A b of 0 ends the recursion with a, so gcd(12, 18) is 6.
            if (b <= 0)
            {
                return a;
            }
            return gcd(b, a % b);
        }

        public static int reduce(int numerator, int denominator)
        {
            int gcd = utility.gcd(numerator, denominator);
            return 0;
        }

        #endregion
        // set or unset a flag. value is the int with all the flags, flag is the flag you want to set, enabled determines whether to set (true) or unset (false) the flag
        public static int setFlag(int flags, int flag, bool enabled)
        {
            if (enabled)
            {
                // set flag
                return flags | flag;
            }
            else
            {
                // unset flag
                return flags & ~flag;
            }
        }

         // draw solid point
        public static void drawSolidPoint(Canvas context, Vec2 pos, double Radio, double scale, SolidColorBrush color)
        {
            System.Windows.Shapes.Ellipse pointEllipse = new System.Windows.Shapes.Ellipse();
            pointEllipse.Width = 2 * Radio / scale;
            pointEllipse.Height = 2 * Radio / scale;
            pointEllipse.Stroke = color;
            pointEllipse.Fill = pointEllipse.Stroke;

            Canvas.SetLeft(pointEllipse, pos.x - Radio / scale);
            Canvas.SetTop(pointEllipse, pos.y - Radio / scale);

            context.Children.Add(pointEllipse);
        }

        public static void drawDeviceLinkArrow(Canvas context, Vec2 start, Vec2 end, double headLength, double headWidth, double scale, SolidColorBrush color)
        {
            double distance = Vec2.distance(start, end);
            // Atan2 returns radians, while RotateTransform below expects degrees.
            double fAngel = Math.Atan2(end.y - start.y, end.x - start.x);

            double fRotateAngle = fAngel * (180 / Math.PI);

            System.Windows.Media.RotateTransform RotateArrowTransform = new System.Windows.Media.RotateTransform();
            RotateArrowTransform.CenterX = start.x;
            RotateArrowTransform.CenterY = start.y;
            RotateArrowTransform.Angle = fRotateAngle;
            System.Windows.Media.TransformGroup tfg = new System.Windows.Media.TransformGroup();
            tfg.Children.Add(RotateArrowTransform);

            XSpliteS.UContrl.ArrowLine myarrow = new XSpliteS.UContrl.ArrowLine();
            myarrow.X1 = start.x;
            myarrow.Y1 = start.y;
            // The line is laid out horizontally from start, shortened by headLength, then rotated
            // about start so it points toward end.
            myarrow.X2 = myarrow.X1 + distance - headLength;
            myarrow.Y2 = myarrow.Y1 + 0;
            myarrow.HeadWidth = 3 / scale;
            myarrow.HeadLength = 3 / scale;
            myarrow.StrokeThickness = 10;
            myarrow.Stroke =  color;
            myarrow.RenderTransform = tfg;
            context.Children.Add(myarrow);
        }

        // draw arrow
        private static void drawArrow(Canvas context, Vec2 start, Vec2 end, double headLength, double headWidth, double scale)
        {
            double distance = Vec2.distance(start, end);
            double fAngel = Math.Atan2(end.y - start.y, end.x - start.x);

            double fRotateAngle = fAngel * (180 / Math.PI);

            System.Windows.Media.RotateTransform RotateArrowTransform = new System.Windows.Media.RotateTransform();
            RotateArrowTransform.CenterX = start.x;
            RotateArrowTransform.CenterY = start.y;
            RotateArrowTransform.Angle = fRotateAngle;
            System.Windows.Media.TransformGroup tfg = new System.Windows.Media.TransformGroup();
            tfg.Children.Add(RotateArrowTransform);

            XSpliteS.UContrl.ArrowLine myarrow = new XSpliteS.UContrl.ArrowLine();
            myarrow.X1 = start.x;
            myarrow.Y1 = start.y;
            myarrow.X2 = myarrow.X1 + distance - headLength;
            myarrow.Y2 = myarrow.Y1 + 0;
            // Head size and stroke are divided by scale so they keep a fixed on-screen size when
            // the canvas is magnified by scale.
            myarrow.HeadWidth = 6 / scale;
            myarrow.HeadLength = 6 / scale;
            myarrow.StrokeThickness = 1 / scale;
            myarrow.Stroke = System.Windows.Media.Brushes.Black;
            myarrow.RenderTransform = tfg;
            context.Children.Add(myarrow);
        }

        // convert to inches is requested
        public static double lengthToUnits(double length)
        {
            // 25.4 mm per inch, so 50.8 becomes 2 in inch mode.
            return gui.measurementUnits == Units.Inches ? length / 25.4d : length;
        }


        public static double control_decimal_value(double values, int decimalCount=2)
        {
            // count starts at 10, so it ends at 10^(decimalCount + 1), which is 1000 for the
            // default of 2: one digit more than is kept, to round on.
            int count = 10;
            double temp2 = 0;
            for (int i = 0; i < decimalCount; i++)
            {
                count = count * 10;
            }

            int temp1 = (int)(values * count);
            int temp3 = 0;
            int increment = 0;
            if (temp1 >= 0)
            {
                // The last digit of the scaled integer decides the increment. With count 1000,
                // 1.2356 gives 123 + 1 = 124, returned as 1.24; negatives work on the
                // magnitude, so -1.2356 gives -1.24.
                increment = (temp1 % 10 < 5) ? 0 : 1;
                temp3 = (temp1 / 10 + increment);
            }
            else
            {
                increment = (Math.Abs(temp1) % 10 < 5) ? 0 : 1;
                temp3 = temp1 / 10 - increment;
            }

            temp2 = (temp3 * 1.0) / (count / 10 * 1.0);
            return temp2;
        }

        // get the suffix for the current unit type
        private static string unitsSuffix()
        {
            return gui.measurementUnits == Units.Inches ? " '" : " mm";
        }

        // convert length to string and append suffix to the end if requested
        private static string lengthToString(double length, bool appendUnits)
        {
            // Converts to the current units, then formats to two decimals. 25.4 mm in inch mode
            // gives "1 '".
            string str = customToFixed(utility.lengthToUnits(length), 2 );
            if(appendUnits)
            {
                str += unitsSuffix();
            }

            return str;
        }

        // draw text that shows the distance between start and end positions. scale is used to draw at the appropriate text size.
        private static void drawDistanceText(Canvas context, string displayText, Vec2 textPos, double text_width, double text_height, double scale,Units units, double angle = 0)
        {
            System.Windows.Controls.TextBlock distanceTextBlock = new System.Windows.Controls.TextBlock();

            distanceTextBlock.Width = text_width;
            distanceTextBlock.Height = text_height;

            distanceTextBlock.Text = displayText;
            distanceTextBlock.Background = System.Windows.Media.Brushes.White;


            // Width and height are in screen pixels. Dividing by scale gives the half-size in
            // canvas units, so Left and Top below centre the label on textPos.
            double offset = text_width / 2 / scale;
            double half_height = text_height / 2 / scale;

            System.Windows.Media.ScaleTransform scaleTextTransform = new System.Windows.Media.ScaleTransform();
            System.Windows.Media.RotateTransform rateTransform = new System.Windows.Media.RotateTransform();

            scaleTextTransform.CenterX = 0;
            scaleTextTransform.CenterY = 0;
            scaleTextTransform.ScaleX = 1.0f / scale;
            scaleTextTransform.ScaleY = 1.0f / scale;

            System.Windows.Media.TransformGroup tfg = new System.Windows.Media.TransformGroup();

            rateTransform.Angle = angle;
            rateTransform.CenterX = offset;
            rateTransform.CenterY = half_height;

            // Scaling is applied first, about the top-left, and the rotation second, about the
            // centre of the scaled box, so the label turns in place.
            tfg.Children.Add(scaleTextTransform);
            tfg.Children.Add(rateTransform);

            distanceTextBlock.RenderTransform = tfg;

            Canvas.SetLeft(distanceTextBlock, textPos.x - offset);
            Canvas.SetTop(distanceTextBlock, textPos.y - half_height);

            context.Children.Add(distanceTextBlock);
        }

        /// <summary>
        /// 在选中对象之间画出距离箭头
        /// </summary>
        /// <param name="context"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="scale"></param>
        /// <param name="units"></param>
        public static void drawDistance(Canvas context, Vec2 start, Vec2 end, double scale, Units units)
        {
            double myscales = 0;
            double padding_top = 10;
            double headLength = 10;
            double headWidth = 10;
            double edgeSpacing = 4;
            double hatchLength = 8;

            
            Vec2 dir = Vec2.difference(end, start);
            double dist = dir.length();
            string text = lengthToString(dist, true);
            
            // dist is taken before dir is normalized, because the label shows the real length.
            dir.divide(dist);

            Vec2 middle = Vec2.sum(start, end).divide(2);
            bool isVertical = false;
            double offset = 0;
            // For a mostly horizontal measurement, each arrow starts 70/scale from the middle,
            // which is 70 screen pixels, leaving room for the 70-pixel label.
            if (Math.Abs(dir.x) > Math.Abs(dir.y))
            {
                //横坐标
                offset = 70 / scale;
                isVertical = true;
            }
            else
            {
                //纵坐标
                offset = (35 + edgeSpacing) / scale;
                isVertical = false;
            }

            Vec2 edgeDir = new Vec2(dir.y, -dir.x);
            Vec2 textPos = middle.clone();
            if (isVertical)
            {
                myscales = dist * scale;
                // Under 210 screen pixels, the label is turned 90 degrees and the arrows start 39
                // screen pixels ((35 + edgeSpacing) / scale units) from the middle. Below 78/scale
                // units nothing at all is drawn, hatch marks included.
                if (myscales < 210)
                {
                    offset = (35 + edgeSpacing) / scale;
                    // 两端仅剩两个箭头时
                    if (dist < (offset * 2))
                    {
                        // only space to fit text below the 2 arrows (recursive situation count. as there are 2 arrows, level = 1|2)                      
                        return;
                    }
                    drawDistanceText(context, text, textPos, 70, 18, scale, units, 90);
                }
                else
                {
                    drawDistanceText(context, text, textPos, 70, 18, scale, units, 0);
                }
            }
            else
            {
                // 两端仅剩两个箭头时
                if (dist < (offset * 2))
                {
                    // only space to fit text below the 2 arrows 
                    return;
                }
                drawDistanceText(context, text, textPos, 70, 18, scale, units, 0);

            }
           
            // The arrows run outward from the gap around the middle, with their heads at end and
            // start.
            Vec2 target = Vec2.sum(middle, Vec2.product(dir, offset));
            drawArrow(context, target, end, headLength, headWidth, scale);
            
            target = Vec2.difference(middle, Vec2.product(dir, offset));
            drawArrow(context, target, start, headLength, headWidth, scale);

            System.Windows.Media.ScaleTransform right_dotline_transform = new System.Windows.Media.ScaleTransform();
            System.Windows.Media.ScaleTransform left_dotline_transform = new System.Windows.Media.ScaleTransform();
            System.Windows.Shapes.Line dotted_left_line = new System.Windows.Shapes.Line();
            // Hatch marks are 16 units long, across the measured line at each endpoint. They are
            // scaled by 1/scale about their own midpoint so they stay anchored on the endpoints.
            dotted_left_line.X1 = start.x - hatchLength * edgeDir.x;
            dotted_left_line.Y1 =  start.y - hatchLength * edgeDir.y;
            dotted_left_line.X2 = start.x + hatchLength * edgeDir.x;
            dotted_left_line.Y2 = start.y + hatchLength * edgeDir.y;
            right_dotline_transform.ScaleX = right_dotline_transform.ScaleY = 1 / scale;
            right_dotline_transform.CenterX = 0.5 * (dotted_left_line.X1 + dotted_left_line.X2);
            right_dotline_transform.CenterY = 0.5 * (dotted_left_line.Y1 + dotted_left_line.Y2);

            dotted_left_line.Stroke = System.Windows.Media.Brushes.Black;
            dotted_left_line.RenderTransform = right_dotline_transform;
            dotted_left_line.StrokeThickness = 2f;
            context.Children.Add(dotted_left_line);

            //draw dotted line
            System.Windows.Shapes.Line dotted_Right_line = new System.Windows.Shapes.Line();
            dotted_Right_line.X1 = end.x - hatchLength * edgeDir.x;
            dotted_Right_line.Y1 = end.y - hatchLength * edgeDir.y;
            dotted_Right_line.X2 = end.x + hatchLength * edgeDir.x;
            dotted_Right_line.Y2 = end.y + hatchLength * edgeDir.y;
            left_dotline_transform.ScaleX = left_dotline_transform.ScaleY = 1 / scale;
            left_dotline_transform.CenterX = 0.5 * (dotted_Right_line.X1 + dotted_Right_line.X2);
            left_dotline_transform.CenterY = 0.5 * (dotted_Right_line.Y1 + dotted_Right_line.Y2);

            dotted_Right_line.Stroke = System.Windows.Media.Brushes.Black;
            dotted_Right_line.RenderTransform = left_dotline_transform;
            dotted_Right_line.StrokeThickness = 2f;
            context.Children.Add(dotted_Right_line);
        }

        public static double correctDouble(double data)
        {
            // Truncates to four decimals, then rounds the fourth digit half-up into three, the
            // same way for negatives. 1.23456 gives 12345, then 1234 + 1, then 1.235; -1.23456
            // gives -1.235. data * 10000 has to fit in an int.
            int xx = (int)(data * 10000);
            double xx2 = data;
            int data3 = 0;
            if (data >= 0)
            {
                int data2 = xx / 10;
                int increment = (xx % 10 < 5) ? 0 : 1;
                data3 = data2 + increment;
                xx2 = (data3 / 1000.0);
            }
            else
            {
                xx = Math.Abs(xx);
                int data2 = xx / 10;
                int increment = (xx % 10 < 5) ? 0 : 1;
                data3 = data2 + increment;
                xx2 = -(data3 / 1000.0);
            }
            return xx2;
        }


        #region hex physical position
        // Transfer this hex pos to the physical pos (unit is mm)
        // Note that, if this machine's origin is a plus, offset is 0, else offset is (2.147483648e+9)
        public static double HexPhysicalPos2double(uint hexPos,uint offset = 2147483648)
        {
            int tmp = 0;
            double xx = 0;
            // Counts are stored with 2^31 meaning zero, at 1000 counts per mm. The uint
            // subtraction wraps and the unchecked int cast restores the sign: 2147483648 + 1500
            // gives 1.5 mm, and 2147483648 - 2500 gives -2.5 mm.
            tmp = (int)(hexPos - offset);
            xx = tmp / 1000.0;
            return xx;
        }

        // Transfer this physical pos (unit is mm) to pos hex
        // Note that, if this machine's origin is a plus, offset is 0, else offset is (2.147483648e+9)
        public static uint PhysicalPos2Hex(double phyPos)
        {
            // Inverse with the offset fixed at 2^31. 1.5 mm gives 2147485148 and -2.5 mm gives
            // 2147481148; fractions of a count are truncated.
            double xx = phyPos * 1000.0f;
            uint yy = (uint)(xx +2147483648);
            return yy;
        }

        public static double To1000Int_DotPitchPhysical(int val)
        {
            // Counts below 1 read as 1000, that is 1.0 mm. Otherwise 250 gives 0.25.
            if (val < 1) val = 1000;
            double temp = val / 1000.0;
            return temp;
        }

        public static uint DotPitchPhysicalTo1000Int(double val)
        {
            // Scales by 1000. Adding 0.0001 before truncating keeps a value stored just under a
            // whole count, such as 0.2499999 for 0.25, at 250 rather than 249. Results below 1
            // become 1000.
            double xx = (val + 0.0001) * 1000;
            uint yy = (uint)xx;
            if(yy<1)
            {
                yy = 1000;
            }
            return yy;
        }

        public static uint DotPitchPhysicalTo1000Int_Decimal(double val)
        {
            // Same conversion and same below-1 rule as DotPitchPhysicalTo1000Int.
            double xx = (val + 0.0001) * 1000;
            uint yy = (uint)xx;
            if (yy < 1)
            {
                yy = 1000;
            }
            return yy;
        }
        public static uint FramePhysicalHex(double val)
        {
            // Scales by 100 and truncates, so 1.239 gives 123.
            double xx = val * 100;
            uint yy = (uint)xx;
            return yy;
        }
        #endregion


    }
}
