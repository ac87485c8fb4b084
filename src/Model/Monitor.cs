/*
 * Models one physical display on a video wall: panel size, bezels, resolution, rotation and centre
 * position in wall coordinates, plus its link to a device output and a capture input. The geometry
 * starts from the centre and works outward. Offsets of half the panel size, plus bezels, are
 * rotated by rotation degrees about the origin and then shifted by position, which gives corners,
 * anchors, hit tests and axis-aligned bounds. draw turns the same numbers into WPF rectangles on a
 * Canvas and keeps the inner rectangle so that a later right click can attach a context menu to
 * it. The menu handlers act on the shared selection in gui.WallView_ and gui.displayWall rather
 * than only on this instance, and several of them end with gui.redrawCanvas.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;

namespace XSpliteS.Model
{
    /// <summary>
    /// Exposes its state as public fields that callers edit directly. Methods read those fields on
    /// every call and keep no derived geometry, so a change to size, bezel, rotation or position
    /// shows up in the next query or draw.
    /// </summary>
    public class Monitor
    {
        /// <summary>
        /// Device number this output belongs to. menuItem_ChangeDisplayMode_Click groups wall
        /// monitors by this value, and statisticsDevId matches it against the numbers 1 through the
        /// SDK device count. Id, the port within that device, is folded by (Id - 1) % 4 into one of
        /// four output bits.
        /// </summary>
        public uint devId;
        // 设备连接端口id
        public uint Id;
        // 一般端口从1开始，显卡为4口/16口/32口/64口等
        public string manufacturer = "";
        // 厂商
        public string model = "";
        // 型号
        public double screenWidth;
        // 屏幕实际尺寸
        public double screenHeight;
        // 屏幕实际尺寸
        public double dotPitch;
        // 像素大小(单位:毫米)
        public DisplayMode displayMode = DisplayMode.DisplayMode_None;
        // 显示方式 HDMI/DVI
        public double bezelTop;
        // 上边
        public double bezelBottom;
        // 下边
        public double bezelLeft;
        // 左边
        public double bezelRight;
        // 右边
        public string device = "";
        // 所属设备(N2/N4/DL)
        public int resolutionWidth;
        // 分辨率宽度
        public int resolutionHeight;
        // 分辨率高度
        public double refreshRate;
        // 刷新率
        public Vec2 position;
        // 屏幕中心坐标
        public Vec2 positionLock;
        // 屏幕中心坐标
        public Rectangle captureRegion = new Rectangle(0.0, 0.0, 1.0, 1.0);
        // 捕获区域(归一化坐标)
        public int rotation;
        // 旋转
        public bool mirrorMode;
        // 镜像
        public bool horizontalLock;
        // 水平锁定/验证
        public bool verticalLock;
        // 垂直锁定
        public bool angleLock;
        /// <summary>
        /// Null means no input channel is linked, and isAttached reports exactly that test.
        /// </summary>
        public Input attachedInput;
        //	捕获指定数据，输入通道连接的ID
        public DeviceTestPattern deviceTestPattern = DeviceTestPattern.None;
        //	设置当前设备测试图案显示方式
        public int captureRotation = 0;                //	旋转输入通道内容
        public int timings;    //	设置输入信号Timings
        public FlipMode captureFlip = FlipMode.NoFlip;                //	翻转输入通道内容
        /// <summary>
        /// Together with verticalAlign on the next line, this chooses which of the nine anchor
        /// points drawAnchorPoint marks. verticalAlign starts at Bottom, while horizontalAlign
        /// starts at the enum's default value.
        /// </summary>
        public HorizontalAlign horizontalAlign;
        public VerticalAlign verticalAlign = VerticalAlign.Bottom;
        //	锚点
        public System.Windows.Shapes.Rectangle m_monitor_main_attach;
        /// <summary>
        /// Creates a monitor with zero panel size, bezels and resolution. Until setMonitorEntry
        /// supplies screenWidth and screenHeight, draw paints nothing for it and IsVisual returns
        /// false.
        /// </summary>
        public Monitor(Vec2 position, int rotation, bool mirror, double dotPitch, uint displayMode)
        {
            this.position = position;
            this.rotation = rotation;
            this.mirrorMode = mirror;
            this.dotPitch = dotPitch;
            // The raw number passes through int into DisplayMode with no range check. A value
            // without a matching enum member is stored as is and later matches none of the HDMI,
            // DVI or None tests in menuItem_ChangeDisplayMode_Click.
            this.displayMode = (DisplayMode)(int)displayMode;
        }
        public void Dump()
        {
            // Reports the device number, port Id, dot pitch and resolution as one line through
            // UtilityDll.OutputDebugStringW.
            string info = string.Format("Monitor:devId={0},phy={1},pix={2},resolution={3}X{4}", devId, Id, dotPitch, resolutionWidth, resolutionHeight);
            UtilityDll.OutputDebugStringW(info);
        }
        /// <summary>
        /// True only when the width is above 0.6 and the height is at least 0.6; after
        /// SetInvisible it returns false.
        /// </summary>
        public bool IsVisual()
        {
            if (screenWidth <= 0.6 || screenHeight < 0.6)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Zeroes the resolution and panel size but keeps bezels, position and rotation. Afterwards
        /// the frame-based bounds still span the bezel widths alone, while draw skips the monitor
        /// entirely.
        /// </summary>
        public void SetInvisible()
        {
            resolutionWidth = resolutionHeight = 0;
            screenWidth = screenHeight = 0;
        }
        public double getCaptureXmin()
        {
            return 0;
        }
        public double getCaptureXmax()
        {
            return 0;
        }
        public double getCaptureYmin()
        {
            return 0;
        }
        public double getCaptureYmax()
        {
            return 0;
        }
        public double getCaptureWidth()
        {
            return 0;
        }
        public double getCaptureHeight()
        {
            return 0;
        }
        public void breakPhysicalTie()
        {
        }
        /// <summary>
        /// Returns a cross product whose sign tells which side of the line through a and b the
        /// point t lies on; it is zero when t is on that line. For a = (-1,-1), b = (1,-1) and the
        /// point t = (0,-2) above that edge, the result is (-1)(-1) - (-1)(1) = 2, which is
        /// positive and so outside.
        /// </summary>
        public double lineSide(Point a, Point b, Point t)
        {
            return (t.Y - a.Y) * (t.X - b.X) - (t.Y - b.Y) * (t.X - a.X);
        }
        /// <summary>
        /// Returns true only when the point lies strictly inside the rotated outline including
        /// bezels. Each lineSide value is negative when the point is on the inner side of an edge walked
        /// LT, RT, RB, LB. A point exactly on an edge gives 0 and counts as outside. Example: a 2 x
        /// 2 screen at (0,0), rotation 0, no bezels, tested at (0,0) gives lineSide(LT(-1,-1), RT(1,-1),
        /// t) = (1)(-1) - (1)(1) = -2.
        /// </summary>
        public bool containsPoint(Vec2 worldCoords)
        {
            // All four corners include the bezels, so a point on the frame counts as a hit, not
            // only a point on the panel.
            Point lt = get_LT_RotatedPointWithFrame();
            Point rt = get_RT_RotatedPointWithFrame();
            Point lb = get_LB_RotatedPointWithFrame();
            Point rb = get_RB_RotatedPointWithFrame();
            Point m_point;
            m_point = new Point();
            m_point.X = worldCoords.x;
            m_point.Y = worldCoords.y;
            // The edges are walked LT to RT to RB to LB and back to LT so that all four signs
            // agree for an interior point. Reordering the corners, or swapping a and b in any one
            // call, flips that sign and breaks the all-negative test.
            double d1 = lineSide(lt, rt, m_point);
            double d2 = lineSide(rt, rb, m_point);
            double d3 = lineSide(rb, lb, m_point);
            double d4 = lineSide(lb, lt, m_point);
            if (d1 < 0 && d2 < 0 && d3 < 0 && d4 < 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Rotates a point about the origin by rotation degrees using the standard rotation matrix.
        /// Because the canvas y axis points down, a positive angle turns clockwise on screen, the
        /// same direction as the WPF RotateTransform used in draw. At 90 degrees, (1,0) becomes
        /// (cos 90, sin 90), about (0,1), one unit down. In floating point cos 90 is about 6e-17,
        /// not exactly 0.
        /// </summary>
        private Point getRotatedPoint(Point ptSrc)
        {
            // Writes the reduced angle back into the field, so every corner getter also normalises
            // rotation. C# % keeps the sign of the dividend: 450 becomes 90, but -90 stays -90 and
            // turns the other way.
            rotation = rotation % 360;
            double radian = rotation * Math.PI / 180.0;
            Point ptDes = new Point();
            ptDes.X = ptSrc.X * Math.Cos(radian) - ptSrc.Y * Math.Sin(radian);
            ptDes.Y = ptSrc.X * Math.Sin(radian) + ptSrc.Y * Math.Cos(radian);
            return ptDes;
        }
        /// <summary>
        /// Takes the panel's top-left offset from its centre, rotates it, then adds position, so
        /// the centre is the pivot. For a 4 x 2 panel at (10,10) rotated 90 degrees, (-2,-1)
        /// rotates to (1,-2) and lands at (11,8).
        /// </summary>
        public Point get_LT_RotatedPointNoFrame()
        {
            Point point;
            point = new Point();
            point.X = 0 - screenWidth / 2;
            point.Y = 0 - screenHeight / 2;
            Point rotate_point = this.getRotatedPoint(point);
            rotate_point.X += position.x;
            rotate_point.Y += position.y;
            return rotate_point;
        }
        /// <summary>
        /// Same steps as the top-left getter, starting from the offset (+w/2, -h/2). The two bottom
        /// getters that follow use (-w/2, +h/2) and (+w/2, +h/2).
        /// </summary>
        public Point get_RT_RotatedPointNoFrame()
        {
            Point point;
            point = new Point();
            point.X = 0 + screenWidth / 2;
            point.Y = 0 - screenHeight / 2;
            Point rotate_point = this.getRotatedPoint(point);
            rotate_point.X += position.x;
            rotate_point.Y += position.y;
            return rotate_point;
        }
        public Point get_LB_RotatedPointNoFrame()
        {
            Point point;
            point = new Point();
            point.X = 0 - screenWidth / 2;
            point.Y = 0 + screenHeight / 2;
            Point rotate_point = this.getRotatedPoint(point);
            rotate_point.X += position.x;
            rotate_point.Y += position.y;
            return rotate_point;
        }
        public Point get_RB_RotatedPointNoFrame()
        {
            Point point;
            point = new Point();
            point.X = 0 + screenWidth / 2;
            point.Y = 0 + screenHeight / 2;
            Point rotate_point = this.getRotatedPoint(point);
            rotate_point.X += position.x;
            rotate_point.Y += position.y;
            return rotate_point;
        }
        /// <summary>
        /// Extends the corner offset by the left and top bezels before rotating. The pivot is still
        /// the panel centre at position, not the centre of the framed outline, so with unequal
        /// bezels the frame sits off-centre around position. For a 4 x 2 panel at (0,0) with
        /// bezelLeft 1, bezelTop 0.5 and rotation 0, the result is (-3,-1.5).
        /// </summary>
        public Point get_LT_RotatedPointWithFrame()
        {
            Point point;
            point = new Point();
            point.X = 0 - screenWidth / 2 - bezelLeft;
            point.Y = 0 - screenHeight / 2 - bezelTop;
            Point rotate_point = this.getRotatedPoint(point);
            rotate_point.X += position.x;
            rotate_point.Y += position.y;
            return rotate_point;
        }
        /// <summary>
        /// Uses the right and top bezels, so the corner moves outward by bezelRight on x and
        /// bezelTop on y before the rotation.
        /// </summary>
        public Point get_RT_RotatedPointWithFrame()
        {
            Point point;
            point = new Point();
            point.X = 0 + screenWidth / 2 + bezelRight;
            point.Y = 0 - screenHeight / 2 - bezelTop;
            Point rotate_point = this.getRotatedPoint(point);
            rotate_point.X += position.x;
            rotate_point.Y += position.y;
            return rotate_point;
        }
        /// <summary>
        /// Uses the left and bottom bezels; like the other framed corners, it pivots around the
        /// panel centre.
        /// </summary>
        public Point get_LB_RotatedPointWithFrame()
        {
            Point point;
            point = new Point();
            point.X = 0 - screenWidth / 2 - bezelLeft;
            point.Y = 0 + screenHeight / 2 + bezelBottom;
            Point rotate_point = this.getRotatedPoint(point);
            rotate_point.X += position.x;
            rotate_point.Y += position.y;
            return rotate_point;
        }
        public Point get_RB_RotatedPointWithFrame()
        {
            Point point;
            point = new Point();
            point.X = 0 + screenWidth / 2 + bezelRight;
            point.Y = 0 + screenHeight / 2 + bezelBottom;
            Point rotate_point = this.getRotatedPoint(point);
            rotate_point.X += position.x;
            rotate_point.Y += position.y;
            return rotate_point;
        }
        /// <summary>
        /// Edge midpoints put 0 on the other axis, so they sit level with the middle of the panel's
        /// side, not the middle of the framed side. With bezelTop 1 and bezelBottom 0, the left
        /// midpoint is still at the panel's vertical centre.
        /// </summary>
        public Point get_ML_RotatedPointWithFrame()
        {
            Point point;
            point = new Point();
            point.X = 0 - screenWidth / 2 - bezelLeft;
            point.Y = 0;
            Point rotate_point = this.getRotatedPoint(point);
            rotate_point.X += position.x;
            rotate_point.Y += position.y;
            return rotate_point;
        }
        public Point get_MT_RotatedPointWithFrame()
        {
            Point point;
            point = new Point();
            point.X = 0;
            point.Y = 0 - screenHeight / 2 - bezelTop;
            Point rotate_point = this.getRotatedPoint(point);
            rotate_point.X += position.x;
            rotate_point.Y += position.y;
            return rotate_point;
        }
        public Point get_MR_RotatedPointWithFrame()
        {
            Point point;
            point = new Point();
            point.X = 0 + screenWidth / 2 + bezelRight;
            point.Y = 0;
            Point rotate_point = this.getRotatedPoint(point);
            rotate_point.X += position.x;
            rotate_point.Y += position.y;
            return rotate_point;
        }
        public Point get_MB_RotatedPointWithFrame()
        {
            Point point;
            point = new Point();
            point.X = 0;
            point.Y = 0 + screenHeight / 2 + bezelBottom;
            Point rotate_point = this.getRotatedPoint(point);
            rotate_point.X += position.x;
            rotate_point.Y += position.y;
            return rotate_point;
        }
        /// <summary>
        /// A zero offset rotates to itself exactly, so this returns position unchanged, apart from
        /// normalising rotation through getRotatedPoint.
        /// </summary>
        public Point get_MM_RotatedPointWithFrame()
        {
            Point point;
            point = new Point();
            point.X = 0;
            point.Y = 0;
            Point rotate_point = this.getRotatedPoint(point);
            rotate_point.X += position.x;
            rotate_point.Y += position.y;
            return rotate_point;
        }

        /// <summary>
        /// These four getters ignore rotation and return the axis-aligned edges of the unrotated
        /// panel. draw uses them for Canvas placement before its RotateTransform turns the shape
        /// about the centre.
        /// </summary>
        public double getLeftNoFrame()
        {
            return position.x - screenWidth / 2;
        }

        public double getRightNoFrame()
        {
            return position.x + screenWidth / 2;
        }

        public double getTopNoFrame()
        {
            return position.y - screenHeight / 2;
        }

        public double getBottomNoFrame()
        {
            return position.y + screenHeight / 2;
        }
        /// <summary>
        /// Same as the NoFrame edges, with each side pushed out by its own bezel. Still unrotated;
        /// draw places the black frame rectangle with them.
        /// </summary>
        public double getLeftWithFrame()
        {
            return position.x - screenWidth / 2 - bezelLeft;
        }

        public double getRightWithFrame()
        {
            return position.x + screenWidth / 2 + bezelRight;
        }

        public double getTopWithFrame()
        {
            return position.y - screenHeight / 2 - bezelTop;
        }

        public double getBottomWithFrame()
        {
            return position.y + screenHeight / 2 + bezelBottom;
        }
        /// <summary>
        /// Returns the left edge of the axis-aligned box that encloses the rotated panel, bezels
        /// excluded, centred on position. Each quadrant reduces the angle to the range 0 to 90 and
        /// chooses which side pairs with cos. Example: w 4, h 2 at 30 degrees gives 4*0.866 + 2*0.5
        /// = 4.464, so Xmin is position.x - 2.232. At 120 degrees the angle becomes 30 and the
        /// width is 2*0.866 + 4*0.5 = 3.732.
        /// </summary>
        public double getScreenXmin()
        {
            this.rotation = this.rotation % 360;
            // At 0 and 180 the width lies along x; at 90 and 270 the height does. Testing these
            // right angles first keeps sin and cos rounding out of the common cases.
            if (this.rotation == 0 || this.rotation == 180)
            {
                return position.x - screenWidth / 2;
            }
            else if (this.rotation == 90 || this.rotation == 270)
            {
                return position.x - screenHeight / 2;
            }
            else if (this.rotation > 0 && this.rotation < 90)
            {
                double w1 = screenWidth * Math.Cos(this.rotation * Math.PI / 180.0);
                double w2 = screenHeight * Math.Sin(this.rotation * Math.PI / 180.0);
                double w = w1 + w2;
                return position.x - w / 2;
            }
            else if (this.rotation > 90 && this.rotation < 180)
            {
                int angle = this.rotation - 90;
                double w2 = screenHeight * Math.Cos(angle * Math.PI / 180.0);
                double w1 = screenWidth * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.x - w / 2;
            }
            else if (this.rotation > 180 && this.rotation < 270)
            {
                int angle = this.rotation - 180;
                double w1 = screenWidth * Math.Cos(angle * Math.PI / 180.0);
                double w2 = screenHeight * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.x - w / 2;
            }
            else if (this.rotation > 270 && this.rotation < 360)
            {
                int angle = this.rotation - 270;
                double w2 = screenHeight * Math.Cos(angle * Math.PI / 180.0);
                double w1 = screenWidth * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.x - w / 2;
            }
            // Reached only by a negative angle that survives the reduction. The result is then 0,
            // not a coordinate.
            return 0;
        }

        /// <summary>
        /// Counterpart of getScreenXmin: each quadrant computes the same width, but half of it is
        /// added instead of subtracted. For angles 0 through 359, Xmax minus Xmin equals that full
        /// width.
        /// </summary>
        public double getScreenXmax()
        {
            this.rotation = this.rotation % 360;
            if (this.rotation == 0 || this.rotation == 180)
            {
                return position.x + screenWidth / 2;
            }
            else if (this.rotation == 90 || this.rotation == 270)
            {
                return position.x + screenHeight / 2;
            }
            else if (this.rotation > 0 && this.rotation < 90)
            {
                double w1 = screenWidth * Math.Cos(this.rotation * Math.PI / 180.0);
                double w2 = screenHeight * Math.Sin(this.rotation * Math.PI / 180.0);
                double w = w1 + w2;
                return position.x + w / 2;
            }
            else if (this.rotation > 90 && this.rotation < 180)
            {
                int angle = this.rotation - 90;
                double w2 = screenHeight * Math.Cos(angle * Math.PI / 180.0);
                double w1 = screenWidth * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.x + w / 2;
            }
            else if (this.rotation > 180 && this.rotation < 270)
            {
                int angle = this.rotation - 180;
                double w1 = screenWidth * Math.Cos(angle * Math.PI / 180.0);
                double w2 = screenHeight * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.x + w / 2;
            }
            else if (this.rotation > 270 && this.rotation < 360)
            {
                int angle = this.rotation - 270;
                double w2 = screenHeight * Math.Cos(angle * Math.PI / 180.0);
                double w1 = screenWidth * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.x + w / 2;
            }
            return 0;
        }

        /// <summary>
        /// In the first quadrant the box height is w sin a + h cos a, with sin and cos swapped
        /// relative to the X versions. Example: w 4, h 2 at 30 degrees gives 4*0.5 + 2*0.866 =
        /// 3.732, so Ymin is position.y - 1.866.
        /// </summary>
        public double getScreenYmin()
        {
            // rotation is used as stored here. Only 0 through 359 reach a branch; any other value
            // returns 0.
            if (this.rotation == 0 || this.rotation == 180)
            {
                return position.y - screenHeight / 2;
            }
            else if (this.rotation == 90 || this.rotation == 270)
            {
                return position.y - screenWidth / 2;
            }
            else if (this.rotation > 0 && this.rotation < 90)
            {
                double w1 = screenWidth * Math.Sin(this.rotation * Math.PI / 180.0);
                double w2 = screenHeight * Math.Cos(this.rotation * Math.PI / 180.0);
                double w = w1 + w2;
                return position.y - w / 2;
            }
            else if (this.rotation > 90 && this.rotation < 180)
            {
                int angle = this.rotation - 90;
                double w2 = screenHeight * Math.Sin(angle * Math.PI / 180.0);
                double w1 = screenWidth * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.y - w / 2;
            }
            else if (this.rotation > 180 && this.rotation < 270)
            {
                int angle = this.rotation - 180;
                double w1 = screenWidth * Math.Sin(angle * Math.PI / 180.0);
                double w2 = screenHeight * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.y - w / 2;
            }
            else if (this.rotation > 270 && this.rotation < 360)
            {
                int angle = this.rotation - 270;
                double w2 = screenHeight * Math.Sin(angle * Math.PI / 180.0);
                double w1 = screenWidth * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.y - w / 2;
            }
            return 0;
        }

        /// <summary>
        /// Adds half the same box height that getScreenYmin subtracts, with the same quadrant split
        /// and the same handling of stored values outside 0 through 359.
        /// </summary>
        public double getScreenYmax()
        {
            if (this.rotation == 0 || this.rotation == 180)
            {
                return position.y + screenHeight / 2;
            }
            else if (this.rotation == 90 || this.rotation == 270)
            {
                return position.y + screenWidth / 2;
            }
            else if (this.rotation > 0 && this.rotation < 90)
            {
                double w1 = screenWidth * Math.Sin(this.rotation * Math.PI / 180.0);
                double w2 = screenHeight * Math.Cos(this.rotation * Math.PI / 180.0);
                double w = w1 + w2;
                return position.y + w / 2;
            }
            else if (this.rotation > 90 && this.rotation < 180)
            {
                int angle = this.rotation - 90;
                double w2 = screenHeight * Math.Sin(angle * Math.PI / 180.0);
                double w1 = screenWidth * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.y + w / 2;
            }
            else if (this.rotation > 180 && this.rotation < 270)
            {
                int angle = this.rotation - 180;
                double w1 = screenWidth * Math.Sin(angle * Math.PI / 180.0);
                double w2 = screenHeight * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.y + w / 2;
            }
            else if (this.rotation > 270 && this.rotation < 360)
            {
                int angle = this.rotation - 270;
                double w2 = screenHeight * Math.Sin(angle * Math.PI / 180.0);
                double w1 = screenWidth * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.y + w / 2;
            }
            return 0;
        }

        /// <summary>
        /// At the four right angles each side is exact. Rotating by 90 moves the bottom edge to the
        /// left, so 90 uses bezelBottom and 270 uses bezelTop, while 180 swaps left and right.
        /// Between right angles, the total outer sizes w_ = w + left + right and h_ = h + top +
        /// bottom are used, and the box is centred on position. Example: a 4 x 2 panel with all
        /// bezels 0.5 at 30 degrees gives 5*0.866 + 3*0.5 = 5.83, so Xmin is position.x - 2.915.
        /// </summary>
        public double getScreenXminWithFrame()
        {
            this.rotation = this.rotation % 360;
            if (this.rotation == 0)
            {
                return position.x - screenWidth / 2 - bezelLeft;
            }
            else if (this.rotation == 180)
            {
                return position.x - screenWidth / 2 - bezelRight;
            }
            else if (this.rotation == 90)
            {
                return position.x - screenHeight / 2 - bezelBottom;
            }
            else if (this.rotation == 270)
            {
                return position.x - screenHeight / 2 - bezelTop;
            }
            else if (this.rotation > 0 && this.rotation < 90)
            {
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Cos(this.rotation * Math.PI / 180.0);
                double w2 = h_ * Math.Sin(this.rotation * Math.PI / 180.0);
                double w = w1 + w2;
                return position.x - w / 2;
            }
            else if (this.rotation > 90 && this.rotation < 180)
            {
                int angle = this.rotation - 90;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Cos(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.x - w / 2;
            }
            else if (this.rotation > 180 && this.rotation < 270)
            {
                int angle = this.rotation - 180;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Cos(angle * Math.PI / 180.0);
                double w2 = h_ * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.x - w / 2;
            }
            else if (this.rotation > 270 && this.rotation < 360)
            {
                int angle = this.rotation - 270;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Cos(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.x - w / 2;
            }
            return 0;
        }

        /// <summary>
        /// At 90 degrees the top edge turns to the right side, which is why bezelTop appears there;
        /// at 270 bezelBottom does, and at 180 bezelLeft moves to the right.
        /// </summary>
        public double getScreenXmaxWithFrame()
        {
            this.rotation = this.rotation % 360;
            if (this.rotation == 0)
            {
                return position.x + screenWidth / 2 + bezelRight;
            }
            else if (this.rotation == 180)
            {
                return position.x + screenWidth / 2 + bezelLeft;
            }
            else if (this.rotation == 90)
            {
                return position.x + screenHeight / 2 + bezelTop;
            }
            else if (this.rotation == 270)
            {
                return position.x + screenHeight / 2 + bezelBottom;
            }
            else if (this.rotation > 0 && this.rotation < 90)
            {
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Cos(this.rotation * Math.PI / 180.0);
                double w2 = h_ * Math.Sin(this.rotation * Math.PI / 180.0);
                double w = w1 + w2;
                return position.x + w / 2;
            }
            else if (this.rotation > 90 && this.rotation < 180)
            {
                int angle = this.rotation - 90;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Cos(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.x + w / 2;
            }
            else if (this.rotation > 180 && this.rotation < 270)
            {
                int angle = this.rotation - 180;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Cos(angle * Math.PI / 180.0);
                double w2 = h_ * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.x + w / 2;
            }
            else if (this.rotation > 270 && this.rotation < 360)
            {
                int angle = this.rotation - 270;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Cos(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.x + w / 2;
            }
            return 0;
        }

        /// <summary>
        /// At 90 degrees the left edge turns to the top, so bezelLeft is used; at 270 bezelRight
        /// is, and 180 swaps top and bottom. Intermediate angles use w_ sin a + h_ cos a. For a 4 x
        /// 2 panel with 0.5 bezels at 30 degrees, that is 5*0.5 + 3*0.866 = 5.098.
        /// </summary>
        public double getScreenYminWithFrame()
        {
            this.rotation = this.rotation % 360;
            if (this.rotation == 0)
            {
                return position.y - screenHeight / 2 - bezelTop;
            }
            else if (this.rotation == 180)
            {
                return position.y - screenHeight / 2 - bezelBottom;
            }
            else if (this.rotation == 90)
            {
                return position.y - screenWidth / 2 - bezelLeft;
            }
            else if (this.rotation == 270)
            {
                return position.y - screenWidth / 2 - bezelRight;
            }
            else if (this.rotation > 0 && this.rotation < 90)
            {
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Sin(this.rotation * Math.PI / 180.0);
                double w2 = h_ * Math.Cos(this.rotation * Math.PI / 180.0);
                double w = w1 + w2;
                return position.y - w / 2;
            }
            else if (this.rotation > 90 && this.rotation < 180)
            {
                int angle = this.rotation - 90;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Sin(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.y - w / 2;
            }
            else if (this.rotation > 180 && this.rotation < 270)
            {
                int angle = this.rotation - 180;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Sin(angle * Math.PI / 180.0);
                double w2 = h_ * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.y - w / 2;
            }
            else if (this.rotation > 270 && this.rotation < 360)
            {
                int angle = this.rotation - 270;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Sin(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.y - w / 2;
            }
            return 0;
        }

        /// <summary>
        /// Bottom-side counterpart: at 90 degrees the right bezel ends up at the bottom, at 270 the
        /// left one. rotation is read as stored, so only 0 through 359 reach a branch.
        /// </summary>
        public double getScreenYmaxWithFrame()
        {
            if (this.rotation == 0)
            {
                return position.y + screenHeight / 2 + bezelBottom;
            }
            else if (this.rotation == 180)
            {
                return position.y + screenHeight / 2 + bezelTop;
            }
            else if (this.rotation == 90)
            {
                return position.y + screenWidth / 2 + bezelRight;
            }
            else if (this.rotation == 270)
            {
                return position.y + screenWidth / 2 + bezelLeft;
            }
            else if (this.rotation > 0 && this.rotation < 90)
            {
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Sin(this.rotation * Math.PI / 180.0);
                double w2 = h_ * Math.Cos(this.rotation * Math.PI / 180.0);
                double w = w1 + w2;
                return position.y + w / 2;
            }
            else if (this.rotation > 90 && this.rotation < 180)
            {
                int angle = this.rotation - 90;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Sin(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.y + w / 2;
            }
            else if (this.rotation > 180 && this.rotation < 270)
            {
                int angle = this.rotation - 180;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Sin(angle * Math.PI / 180.0);
                double w2 = h_ * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.y + w / 2;
            }
            else if (this.rotation > 270 && this.rotation < 360)
            {
                int angle = this.rotation - 270;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Sin(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return position.y + w / 2;
            }
            return 0;
        }

        /// <summary>
        /// Ignores both rotation and bezels and returns the panel's box as if unrotated. Arguments
        /// go in the order min x, min y, max x, max y, the same order every bounds method below
        /// uses.
        /// </summary>
        public Rectangle getZeroScreenBounds()
        {
            double ax = position.x - screenWidth / 2;
            double bx = position.x + screenWidth / 2;
            double ay = position.y - screenHeight / 2;
            double by = position.y + screenHeight / 2;
            return new Rectangle(ax, ay, bx, by);
        }
        /// <summary>
        /// Rotation-aware box including bezels, built from the four WithFrame extents. For
        /// rotations 0 through 359 it matches getPhysicalBounds, which reaches the same numbers
        /// through the getLocal methods plus position.
        /// </summary>
        public Rectangle getScreenBoundWithFrame()
        {
            double ax = this.getScreenXminWithFrame();
            double bx = this.getScreenXmaxWithFrame();
            double ay = this.getScreenYminWithFrame();
            double by = this.getScreenYmaxWithFrame();
            return new Rectangle(ax, ay, bx, by);
        }

        /// <summary>
        /// Bezel-free box of the rotated panel. getScreenBounds below builds the same rectangle in
        /// a single expression.
        /// </summary>
        public Rectangle getScreenBoundNoFrame()
        {
            double ax = this.getScreenXmin();
            double bx = this.getScreenXmax();
            double ay = this.getScreenYmin();
            double by = this.getScreenYmax();
            return new Rectangle(ax, ay, bx, by);
        }

        public Rectangle getScreenBounds()
        {
            return new Rectangle(getScreenXmin(), getScreenYmin(), getScreenXmax(), getScreenYmax());
        }

        /// <summary>
        /// draw calls this and draws the monitor only when the resulting box has positive width and
        /// height.
        /// </summary>
        public Rectangle getPhysicalBounds()
        {
            return new Rectangle(getXmin(), getYmin(), getXmax(), getYmax());
        }

        /// <summary>
        /// Same extents as the WithFrame methods but relative to the centre, so they do not depend
        /// on position. setAnchorPoint uses them to turn an anchor location back into a centre. At
        /// rotation 0, with a panel 4 wide and bezelLeft 0.5, the result is -(0.5 + 2) = -2.5.
        /// </summary>
        public double getLocalXmin()
        {
            rotation %= 360;
            if (rotation == 0)
            {
                return -(bezelLeft + screenWidth / 2);
            }
            else if (rotation == 180)
            {
                return -(bezelRight + screenWidth / 2);
            }
            else if (rotation == 90)
            {
                return -(bezelBottom + screenHeight / 2);
            }
            else if (rotation == 270)
            {
                return -(bezelTop + screenHeight / 2);
            }
            else if (rotation > 0 && rotation < 90)
            {
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Cos(rotation * Math.PI / 180.0);
                double w2 = h_ * Math.Sin(rotation * Math.PI / 180.0);
                double w = w1 + w2;
                return -(w / 2);
            }
            else if (rotation > 90 && rotation < 180)
            {
                int angle = rotation - 90;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Cos(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return -(w / 2);
            }
            else if (rotation > 180 && rotation < 270)
            {
                int angle = rotation - 180;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Cos(angle * Math.PI / 180.0);
                double w2 = h_ * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return -(w / 2);
            }
            else if (rotation > 270 && rotation < 360)
            {
                int angle = rotation - 270;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Cos(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return -(w / 2);
            }
            return 0;
        }

        /// <summary>
        /// Positive right extent from the centre. At 90 degrees bezelTop is the side that faces
        /// right.
        /// </summary>
        public double getLocalXmax()
        {
            rotation %= 360;
            if (rotation == 0)
            {
                return bezelRight + screenWidth / 2;
            }
            else if (rotation == 180)
            {
                return bezelLeft + screenWidth / 2;
            }
            else if (rotation == 90)
            {
                return bezelTop + screenHeight / 2;
            }
            else if (rotation == 270)
            {
                return bezelBottom + screenHeight / 2;
            }
            else if (rotation > 0 && rotation < 90)
            {
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Cos(rotation * Math.PI / 180.0);
                double w2 = h_ * Math.Sin(rotation * Math.PI / 180.0);
                double w = w1 + w2;
                return (w / 2);
            }
            else if (rotation > 90 && rotation < 180)
            {
                int angle = rotation - 90;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Cos(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return (w / 2);
            }
            else if (rotation > 180 && rotation < 270)
            {
                int angle = rotation - 180;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Cos(angle * Math.PI / 180.0);
                double w2 = h_ * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return (w / 2);
            }
            else if (rotation > 270 && rotation < 360)
            {
                int angle = rotation - 270;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Cos(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Sin(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return (w / 2);
            }
            return 0;
        }

        /// <summary>
        /// Top extent from the centre, as a negative value. At 90 degrees the left bezel faces up,
        /// so bezelLeft joins half the width.
        /// </summary>
        public double getLocalYmin()
        {
            rotation %= 360;
            if (rotation == 0)
            {
                return -(bezelTop + screenHeight / 2);
            }
            else if (rotation == 180)
            {
                return -(bezelBottom + screenHeight / 2);
            }
            else if (rotation == 90)
            {
                return -(bezelLeft + screenWidth / 2);
            }
            else if (rotation == 270)
            {
                return -(bezelRight + screenWidth / 2);
            }
            else if (rotation > 0 && rotation < 90)
            {
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Sin(rotation * Math.PI / 180.0);
                double w2 = h_ * Math.Cos(rotation * Math.PI / 180.0);
                double w = w1 + w2;
                return -(w / 2);
            }
            else if (rotation > 90 && rotation < 180)
            {
                int angle = rotation - 90;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Sin(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return -(w / 2);
            }
            else if (rotation > 180 && rotation < 270)
            {
                int angle = rotation - 180;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Sin(angle * Math.PI / 180.0);
                double w2 = h_ * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return -(w / 2);
            }
            else if (rotation > 270 && rotation < 360)
            {
                int angle = rotation - 270;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Sin(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return -(w / 2);
            }
            return 0;
        }

        /// <summary>
        /// Bottom extent from the centre. In the first quadrant it is half of w_ sin a + h_ cos a.
        /// </summary>
        public double getLocalYmax()
        {
            rotation %= 360;
            if (rotation == 0)
            {
                return bezelBottom + screenHeight / 2;
            }
            else if (rotation == 180)
            {
                return bezelTop + screenHeight / 2;
            }
            else if (rotation == 90)
            {
                return bezelRight + screenWidth / 2;
            }
            else if (rotation == 270)
            {
                return bezelLeft + screenWidth / 2;
            }
            else if (rotation > 0 && rotation < 90)
            {
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Sin(rotation * Math.PI / 180.0);
                double w2 = h_ * Math.Cos(rotation * Math.PI / 180.0);
                double w = w1 + w2;
                return (w / 2);
            }
            else if (rotation > 90 && rotation < 180)
            {
                int angle = rotation - 90;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Sin(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return (w / 2);
            }
            else if (rotation > 180 && rotation < 270)
            {
                int angle = rotation - 180;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w1 = w_ * Math.Sin(angle * Math.PI / 180.0);
                double w2 = h_ * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return (w / 2);
            }
            else if (rotation > 270 && rotation < 360)
            {
                int angle = rotation - 270;
                double w_ = screenWidth + bezelLeft + bezelRight;
                double h_ = screenHeight + bezelTop + bezelBottom;
                double w2 = h_ * Math.Sin(angle * Math.PI / 180.0);
                double w1 = w_ * Math.Cos(angle * Math.PI / 180.0);
                double w = w2 + w1;
                return (w / 2);
            }
            return 0;
        }
        /// <summary>
        /// World extents are position plus the local extent. For rotations 0 through 359 they equal
        /// the getScreen WithFrame values.
        /// </summary>
        public double getXmin()
        {
            return position.x + getLocalXmin();
        }

        public double getXmax()
        {
            return position.x + getLocalXmax();
        }

        public double getYmin()
        {
            return position.y + getLocalYmin();
        }

        public double getYmax()
        {
            return position.y + getLocalYmax();
        }

        /// <summary>
        /// Maps the nine combinations of Left/Center/Right and Top/Middle/Bottom to a rotated
        /// corner or edge midpoint of the framed outline, so the anchor turns with the monitor. Any
        /// other pair of enum values leaves the point at (0,0), the world origin, not the monitor
        /// centre.
        /// </summary>
        public Vec2 getAnchorPoint(HorizontalAlign horizontalAlign, VerticalAlign verticalAlign)
        {
            Vec2 anchor = new Vec2(0, 0);
            Point point = new Point(0, 0);
            if (horizontalAlign == HorizontalAlign.Left && verticalAlign == VerticalAlign.Top)
            {
                point = this.get_LT_RotatedPointWithFrame();
            }
            else if (horizontalAlign == HorizontalAlign.Left && verticalAlign == VerticalAlign.Bottom)
            {
                point = this.get_LB_RotatedPointWithFrame();
            }
            else if (horizontalAlign == HorizontalAlign.Right && verticalAlign == VerticalAlign.Top)
            {
                point = this.get_RT_RotatedPointWithFrame();
            }
            else if (horizontalAlign == HorizontalAlign.Right && verticalAlign == VerticalAlign.Bottom)
            {
                point = this.get_RB_RotatedPointWithFrame();
            }
            else if (horizontalAlign == HorizontalAlign.Left && verticalAlign == VerticalAlign.Middle)
            {
                point = this.get_ML_RotatedPointWithFrame();
            }
            else if (horizontalAlign == HorizontalAlign.Center && verticalAlign == VerticalAlign.Top)
            {
                point = this.get_MT_RotatedPointWithFrame();
            }
            else if (horizontalAlign == HorizontalAlign.Right && verticalAlign == VerticalAlign.Middle)
            {
                point = this.get_MR_RotatedPointWithFrame();
            }
            else if (horizontalAlign == HorizontalAlign.Center && verticalAlign == VerticalAlign.Bottom)
            {
                point = this.get_MB_RotatedPointWithFrame();
            }
            else if (horizontalAlign == HorizontalAlign.Center && verticalAlign == VerticalAlign.Middle)
            {
                point = this.get_MM_RotatedPointWithFrame();
            }
            anchor.x = point.X;
            anchor.y = point.Y;
            return anchor;
        }
        /// <summary>
        /// Works from the axis-aligned local extents, not the rotated corners. At rotation 0,
        /// Left/Top gives the offset (-(bezelLeft + w/2), -(bezelTop + h/2)), which is the offset
        /// of the framed corner that getAnchorPoint returns. At other angles an extent is an edge
        /// of the enclosing box rather than a corner of the monitor.
        /// </summary>
        public void setAnchorPoint(Vec2 pos, HorizontalAlign horizontalAlign, VerticalAlign verticalAlign)
        {
            Vec2 local = new Vec2(0, 0);
            HorizontalAlign _a = horizontalAlign;
            switch (_a)
            {
                // Center has no case here, so local.x stays 0.
                case HorizontalAlign.Left:
                    local.x = this.getLocalXmin();
                    break;
                case HorizontalAlign.Right:
                    local.x = this.getLocalXmax();
                    break;
            }
            VerticalAlign _a_ = verticalAlign;
            switch (_a_)
            {
                // Middle has no case here, so local.y stays 0.
                case VerticalAlign.Top:
                    local.y = this.getLocalYmin();
                    break;
                case VerticalAlign.Bottom:
                    local.y = this.getLocalYmax();
                    break;
            }
            // position is replaced by the Vec2.difference of the requested anchor location and the
            // local offset worked out above.
            position = Vec2.difference(pos, local);
        }
        /// <summary>
        /// Uses exact floating-point comparison. Only a real change assigns position and calls
        /// breakPhysicalTie, so setting the same coordinates again has no side effect.
        /// </summary>
        public void setPosition(double x, double y)
        {
            if (position.x != x || position.y != y)
            {
                position.x = x;
                position.y = y;
                this.breakPhysicalTie();
            }
        }
        /// <summary>
        /// A zero offset on both axes does nothing. Any other offset moves the centre and calls
        /// breakPhysicalTie once.
        /// </summary>
        public void translate(double x, double y)
        {
            if (x != 0.0 || y != 0.0)
            {
                position.x += x;
                position.y += y;
                this.breakPhysicalTie();
            }
        }

        /// <summary>
        /// Places the output number at the panel's unrotated top-left, in world units. A scale of
        /// 1/scale cancels the canvas zoom so the 20-point text keeps the same on-screen size. The
        /// rotation, centred (screenWidth/2, screenHeight/2) from the text's origin, pivots on the
        /// panel centre so the label turns with the panel.
        /// </summary>
        private void textOut_DevOutputId(Canvas context, Vec2 pos, double scale, uint devOutputId)
        {
            double w = 100;
            double h = 20;
            TextBlock text_str = new TextBlock();
            text_str.Text = devOutputId.ToString();
            text_str.Background = System.Windows.Media.Brushes.White;
            text_str.FontSize = 20;
            // The second assignment wins, so the label's background is transparent.
            text_str.Background = System.Windows.Media.Brushes.Transparent;
            Canvas.SetLeft(text_str, pos.x);
            // When both Left and Right, or both Top and Bottom, are set on a Canvas child, WPF
            // uses Left and Top. The w and h values therefore neither size nor move the text.
            Canvas.SetRight(text_str, pos.x + w);
            Canvas.SetTop(text_str, pos.y);
            Canvas.SetBottom(text_str, pos.y + h);
            ScaleTransform st_text = new ScaleTransform();
            st_text.CenterX = 0;
            st_text.CenterY = 0;
            st_text.ScaleX = st_text.ScaleY = 1.0 / scale;
            RotateTransform rt_text = new RotateTransform();
            rt_text.CenterX = screenWidth / 2;
            rt_text.CenterY = screenHeight / 2;
            rt_text.Angle = rotation;
            TransformGroup tg_text = new TransformGroup();
            tg_text.Children.Add(st_text);
            tg_text.Children.Add(rt_text);
            text_str.RenderTransform = tg_text;
            context.Children.Add(text_str);
        }

        /// <summary>
        /// Adds to context, in order, the black framed outline, the sky-blue panel and, when the
        /// panel is tall enough, the output number; later children paint over earlier ones. Shapes
        /// are placed unrotated at their Canvas edges and then turned by rotation about the monitor
        /// centre, matching getRotatedPoint. draw only adds children, so repeated calls stack
        /// shapes unless the canvas is cleared between them.
        /// </summary>
        public void draw(Canvas context, bool isSelected, double scale, int bezelColour, uint devOutputId)
        {
            // Nothing is drawn for a zero or negative size, so a monitor after SetInvisible
            // disappears from the canvas.
            if (screenHeight > 0 && screenWidth > 0)
            {
                System.Windows.Shapes.Rectangle rect_monitor_attachframe_physical__ = new System.Windows.Shapes.Rectangle();
                System.Windows.Shapes.Rectangle rect_monitor_attachframe_ = new System.Windows.Shapes.Rectangle();
                Brush selectionFillColor = Brushes.Green;
                Color frameFillColor = Color.FromRgb((Byte)170, (Byte)170, (Byte)170);
                Color color = Color.FromRgb((Byte)0, (Byte)0, (Byte)0);
                {
                    double left = this.getLeftWithFrame();
                    double right = this.getRightWithFrame();
                    double top = this.getTopWithFrame();
                    double bottom = this.getBottomWithFrame();
                    // Positive width and height of the rotated, bezel-inclusive box are required
                    // before any shape is added.
                    Rectangle monitorBounds = this.getPhysicalBounds();
                    if (monitorBounds.width() > 0 && monitorBounds.height() > 0)
                    {
                        rect_monitor_attachframe_physical__.Stroke = Brushes.Black;
                        rect_monitor_attachframe_physical__.Fill = Brushes.Black;
                        rect_monitor_attachframe_physical__.HorizontalAlignment = HorizontalAlignment.Left;
                        rect_monitor_attachframe_physical__.VerticalAlignment = VerticalAlignment.Center;
                        // Sized from the unrotated framed edges; the RenderTransform below applies
                        // the rotation.
                        rect_monitor_attachframe_physical__.Height = bottom - top;
                        rect_monitor_attachframe_physical__.Width = right - left;

                        Canvas.SetLeft(rect_monitor_attachframe_physical__, left);
                        Canvas.SetRight(rect_monitor_attachframe_physical__, right);
                        Canvas.SetTop(rect_monitor_attachframe_physical__, top);
                        Canvas.SetBottom(rect_monitor_attachframe_physical__, bottom);
                        RotateTransform rotate_ = new RotateTransform();
                        // The pivot is measured from the shape's own top-left. From the framed
                        // top-left, bezelLeft + w/2 and bezelTop + h/2 land exactly on position,
                        // the same centre getRotatedPoint turns about.
                        rotate_.CenterX = bezelLeft + screenWidth / 2;
                        rotate_.CenterY = bezelTop + screenHeight / 2;
                        rotate_.Angle = rotation;
                        TransformGroup group_rotate_ = new TransformGroup();
                        group_rotate_.Children.Add(rotate_);
                        rect_monitor_attachframe_physical__.RenderTransform = group_rotate_;
                        context.Children.Add(rect_monitor_attachframe_physical__);

                        left = this.getLeftNoFrame();
                        right = this.getRightNoFrame();
                        top = this.getTopNoFrame();
                        bottom = this.getBottomNoFrame();
                        DeviceTestPattern pattern = DeviceTestPattern.None;
                        rect_monitor_attachframe_.Stroke = Brushes.LightGray;
                        rect_monitor_attachframe_.Fill = Brushes.LightSkyBlue;
                        rect_monitor_attachframe_.HorizontalAlignment = HorizontalAlignment.Left;
                        rect_monitor_attachframe_.VerticalAlignment = VerticalAlignment.Center;
                        rect_monitor_attachframe_.SnapsToDevicePixels = false;
                        // A new rectangle is created on every draw, so each redraw wires its own
                        // pair of right-button handlers.
                        rect_monitor_attachframe_.MouseRightButtonDown += new MouseButtonEventHandler(this.Monitor_MouseRightButtonDown);
                        rect_monitor_attachframe_.MouseRightButtonUp += new MouseButtonEventHandler(this._monitor_innercontent_frame_MouseRightButtonUp);
                        rect_monitor_attachframe_.Height = bottom - top;
                        rect_monitor_attachframe_.Width = right - left;

                        Canvas.SetLeft(rect_monitor_attachframe_, left);
                        Canvas.SetRight(rect_monitor_attachframe_, right);
                        Canvas.SetTop(rect_monitor_attachframe_, top);
                        Canvas.SetBottom(rect_monitor_attachframe_, bottom);
                        RotateTransform rotate_attachfram_ = new RotateTransform();
                        // For the panel rectangle the top-left is the unbezelled corner, so half
                        // the panel size reaches the centre.
                        rotate_attachfram_.CenterX = screenWidth / 2;
                        rotate_attachfram_.CenterY = screenHeight / 2;
                        rotate_attachfram_.Angle = rotation;
                        TransformGroup groupmonitor_rotate_ = new TransformGroup();
                        groupmonitor_rotate_.Children.Add(rotate_attachfram_);
                        rect_monitor_attachframe_.RenderTransform = groupmonitor_rotate_;
                        context.Children.Add(rect_monitor_attachframe_);
                        // Kept so Window_MouseRightButtonDown can attach its context menu to the
                        // most recently drawn panel. It stays null until a draw with positive size
                        // has run.
                        m_monitor_main_attach = rect_monitor_attachframe_;
                        // The label threshold is in screen pixels: panel height in world units
                        // times scale. A panel 0.3 high at scale 100 gives 30, under 34, so no
                        // number is drawn; 0.4 gives 40 and the number appears.
                        double monitorHeight = (bottom - top) * scale;
                        if (monitorHeight >= 34)
                        {
                            Vec2 offset = new Vec2();
                            offset.x = left;
                            offset.y = top;
                            this.textOut_DevOutputId(context, offset, scale, devOutputId);
                        }
                        if (isSelected)
                        {
                            // Removing and re-adding moves the panel to the end of Children, above
                            // the first label, and repaints it green. The label is then added
                            // again so it sits on top of the green fill.
                            context.Children.Remove(rect_monitor_attachframe_);
                            rect_monitor_attachframe_.Stroke = selectionFillColor;
                            rect_monitor_attachframe_.Fill = selectionFillColor;
                            context.Children.Add(rect_monitor_attachframe_);
                            double monitorHeight_2 = (bottom - top) * scale;
                            if (monitorHeight_2 >= 34)
                            {
                                Vec2 offset = new Vec2();
                                offset.x = left;
                                offset.y = top;
                                this.textOut_DevOutputId(context, offset, scale, devOutputId);
                            }

                        }
                    }
                }
            }

        }

        /// <summary>
        /// Marks the event handled only when the sender's runtime type name is exactly StackPanel.
        /// For any other sender it returns without touching the event, so the event keeps routing.
        /// </summary>
        private void _monitor_innercontent_frame_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender.GetType().Name == "StackPanel")
            {
                e.Handled = true;
                return;
            }
        }

        public void setDeviceTestPattern(DeviceTestPattern pattern)
        {
            deviceTestPattern = pattern;
        }

        public bool isAttached()
        {
            return attachedInput != null;
        }

        public void detachFromInput()
        {
            if (attachedInput != null)
            {
            }
        }
        public void detachFromDevice()
        {
            if (device != null)
            {
            }
        }
        /// <summary>
        /// Line thickness and head size are 3/scale world units, which becomes 3 pixels after the
        /// canvas zoom of scale.
        /// </summary>
        private void drawAnchorArrow(Canvas context, Vec2 start, Vec2 end, double headLength, double headWidth, double scale, System.Windows.Media.SolidColorBrush color)
        {
            UContrl.ArrowLine line = new UContrl.ArrowLine();
            line.X1 = start.x;
            line.Y1 = start.y;
            line.X2 = end.x;
            line.Y2 = end.y;
            line.HeadWidth = 3 / scale;
            line.HeadLength = 3 / scale;
            line.StrokeThickness = 3 / scale;
            line.Stroke = color;
            context.Children.Add(line);
        }
        /// <summary>
        /// Marks the anchor chosen by the horizontalAlign and verticalAlign fields with two arrows
        /// 60/scale long, which is 60 screen pixels. The red arrow follows the monitor's rotated x
        /// axis, and the blue arrow follows its rotated up direction (0,-1). At rotation 90 the red
        /// tip is at point + (0, 60/scale), down on screen, and the blue tip is at point +
        /// (60/scale, 0), to the right.
        /// </summary>
        public void drawAnchorPoint(Canvas context, double scale, HorizontalAlign horizontalAlign, VerticalAlign verticalAlign)
        {
            double length = 60 / scale;
            double head_width = 10 / scale;
            double head_length = 10 / scale;
            Vec2 point = this.getAnchorPoint(this.horizontalAlign, this.verticalAlign);
            Vec2 point_x = new Vec2();
            point_x.x = point.x + length * Math.Cos(this.rotation * Math.PI / 180.0);
            point_x.y = point.y + length * Math.Sin(this.rotation * Math.PI / 180.0);
            Vec2 point_y = new Vec2();
            point_y.x = point.x + length * Math.Sin(this.rotation * Math.PI / 180.0);
            point_y.y = point.y - length * Math.Cos(this.rotation * Math.PI / 180.0);
            this.drawAnchorArrow(context, point, point_x, head_width, head_length, scale, Brushes.Red);
            this.drawAnchorArrow(context, point, point_y, head_width, head_length, scale, Brushes.Blue);
        }

        /// <summary>
        /// Builds a new monitor at the default Vec2 position with rotation 0, mirroring off, the
        /// dot pitch of a freshly constructed MonitorEntry and display mode 0. It reads nothing
        /// from this instance.
        /// </summary>
        public Monitor loadState(int element, int postLoadTasks, int version)
        {
            MonitorEntry entry = new MonitorEntry();
            Vec2 position = new Vec2();
            int rotation = 0;
            return new Monitor(position, rotation, false, entry.DotPitch, 0);
        }

        /// <summary>
        /// Copies bezels and dot pitch only; panel size, resolution, manufacturer and model stay as
        /// they were.
        /// </summary>
        public void setMonitorEntryFrame(MonitorEntry entry)
        {
            bezelTop = entry.bezelTop;
            bezelBottom = entry.bezelBottom;
            bezelLeft = entry.bezelLeft;
            bezelRight = entry.bezelRight;
            dotPitch = entry.DotPitch;
        }

        /// <summary>
        /// Copies all twelve catalogue fields, bezels and dot pitch included. Position, rotation,
        /// locks and device links are left untouched.
        /// </summary>
        public void setMonitorEntry(MonitorEntry entry)
        {
            manufacturer = entry.manufacturer;
            model = entry.model;
            resolutionWidth = entry.resolutionWidth;
            resolutionHeight = entry.resolutionHeight;
            refreshRate = entry.refreshRate;
            screenWidth = entry.screenWidth;
            screenHeight = entry.screenHeight;
            bezelTop = entry.bezelTop;
            bezelBottom = entry.bezelBottom;
            bezelLeft = entry.bezelLeft;
            bezelRight = entry.bezelRight;
            dotPitch = entry.DotPitch;
        }

        /// <summary>
        /// Reverse of setMonitorEntry over the same twelve fields, so an entry taken here and
        /// passed back restores exactly those fields.
        /// </summary>
        public MonitorEntry getMonitorEntry()
        {
            MonitorEntry entry = new MonitorEntry();
            entry.manufacturer = manufacturer;
            entry.model = model;
            entry.resolutionWidth = resolutionWidth;
            entry.resolutionHeight = resolutionHeight;
            entry.refreshRate = refreshRate;
            entry.screenWidth = screenWidth;
            entry.screenHeight = screenHeight;
            entry.bezelTop = bezelTop;
            entry.bezelBottom = bezelBottom;
            entry.bezelLeft = bezelLeft;
            entry.bezelRight = bezelRight;
            entry.DotPitch = dotPitch;
            return entry;

        }

        void Monitor_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender.GetType().Name == "StackPanel")
            {
                e.Handled = true;
                return;
            }
        }

        #region Context menu event handles

        /// <summary>
        /// Builds a new ContextMenu on every right click and opens it on the panel rectangle saved
        /// by draw; without an earlier draw of positive size, nothing opens. Headers come from the
        /// language file chosen by Global.languageId, section Menu_Input, and a missing key gives
        /// an empty header. When isSame is true, the current angle gets a dot icon inside whichever
        /// group of four angles, 90 degrees apart, contains it.
        /// </summary>
        public void Window_MouseRightButtonDown(object sender, MouseButtonEventArgs e,bool isSame)
        {
            // Set before anything else, so the click stops routing even when no menu is shown.
            e.Handled = true;
           
            System.Windows.Shapes.Rectangle attachMonitor = m_monitor_main_attach;

            if (attachMonitor != null)
            {
                BitmapImage bitmap1 = new BitmapImage(new Uri(Global.App_path + "/Images/angle_dot.png", UriKind.Absolute));
                Image img1 = new Image();
                img1.Source = bitmap1;

                BitmapImage bitmap2 = new BitmapImage(new Uri(Global.App_path + "/Images/lock.png", UriKind.Absolute));
                Image img2 = new Image();
                img2.Source = bitmap2;

                // A WPF element can have only one visual parent, so each lock item gets its own
                // Image while sharing bitmap2. img1 can serve all the angle items because at most
                // one of them can equal rotation.
                Image img3 = new Image();
                img3.Source = bitmap2;

                Image img4 = new Image();
                img4.Source = bitmap2;

                ContextMenu menu = new ContextMenu();
                // Language file path: application folder, then Data/Language, then the language id
                // with a .txt extension.
                string sPath = Global.App_path + "/Data/Language/" + Global.languageId + ".txt";
                // Header for the 0, 90, 180 and 270 group. The matching angle items become its
                // children rather than direct items of menu.
                MenuItem angleItem_About_0 = new MenuItem();

                string sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_About_0", "", sPath);
                angleItem_About_0.Header = sData;
                angleItem_About_0.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_About_0_Click);
                menu.Items.Add(angleItem_About_0);

                MenuItem angleItem = new MenuItem();

                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_0", "", sPath);
                angleItem.Header = sData;
                angleItem.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_0_Click);
                // The dot appears only when isSame is true and the stored angle equals this item's
                // angle exactly. Angles outside the sixteen listed get no dot.
                if (isSame && rotation == 0)
                    angleItem.Icon = img1;
                angleItem_About_0.Items.Add(angleItem);

                MenuItem angleItem_2 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_90", "", sPath);
                angleItem_2.Header = sData;
                angleItem_2.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_90_Click);
                if (isSame && rotation == 90)
                    angleItem_2.Icon = img1;
                angleItem_About_0.Items.Add(angleItem_2);

                MenuItem angleItem_3 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_180", "", sPath);
                angleItem_3.Header = sData;
                angleItem_3.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_180_Click);
                if (isSame && rotation == 180)
                    angleItem_3.Icon = img1;
                angleItem_About_0.Items.Add(angleItem_3);

                MenuItem angleItem_4 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_270", "", sPath);
                angleItem_4.Header = sData;
                angleItem_4.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_270_Click);

                if (isSame && rotation == 270)
                    angleItem_4.Icon = img1;
                angleItem_About_0.Items.Add(angleItem_4);

                // Second group: 30, 120, 210 and 300, again 90 degrees apart.
                MenuItem angleItem_About_30 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_About_30", "", sPath);
                angleItem_About_30.Header = sData;
                angleItem_About_30.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_About_30_Click);
                menu.Items.Add(angleItem_About_30);

                MenuItem angleItem_5 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_30", "", sPath);
                angleItem_5.Header = sData;
                angleItem_5.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_30_Click);

                if (isSame && rotation == 30)
                    angleItem_5.Icon = img1;
                angleItem_About_30.Items.Add(angleItem_5);

                MenuItem angleItem_6 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_120", "", sPath);
                angleItem_6.Header = sData;
                angleItem_6.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_120_Click);

                if (isSame && rotation == 120)
                    angleItem_6.Icon = img1;
                angleItem_About_30.Items.Add(angleItem_6);

                MenuItem angleItem_7 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_210", "", sPath);
                angleItem_7.Header = sData;
                angleItem_7.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_210_Click);

                if (isSame && rotation == 210)
                    angleItem_7.Icon = img1;
                angleItem_About_30.Items.Add(angleItem_7);

                MenuItem angleItem_8 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_300", "", sPath);
                angleItem_8.Header = sData;
                angleItem_8.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_300_Click);

                if (isSame && rotation == 300)
                    angleItem_8.Icon = img1;
                angleItem_About_30.Items.Add(angleItem_8);

                // Third group: 45, 135, 225 and 315.
                MenuItem angleItem_About_45 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_About_45", "", sPath);
                angleItem_About_45.Header = sData;
                angleItem_About_45.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_About_45_Click);
                menu.Items.Add(angleItem_About_45);

                MenuItem angleItem_9 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_45", "", sPath);
                angleItem_9.Header = sData;
                angleItem_9.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_45_Click);

                if (isSame && rotation == 45)
                    angleItem_9.Icon = img1;
                angleItem_About_45.Items.Add(angleItem_9);

                MenuItem angleItem_10 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_135", "", sPath);
                angleItem_10.Header = sData;
                angleItem_10.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_135_Click);

                if (isSame && rotation == 135)
                    angleItem_10.Icon = img1;
                angleItem_About_45.Items.Add(angleItem_10);

                MenuItem angleItem_11 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_225", "", sPath);
                angleItem_11.Header = sData;
                angleItem_11.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_225_Click);

                if (isSame && rotation == 225)
                    angleItem_11.Icon = img1;
                angleItem_About_45.Items.Add(angleItem_11);

                MenuItem angleItem_12 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_315", "", sPath);
                angleItem_12.Header = sData;
                angleItem_12.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_315_Click);

                if (isSame && rotation == 315)
                    angleItem_12.Icon = img1;
                angleItem_About_45.Items.Add(angleItem_12);

                // Fourth group: 60, 150, 240 and 330.
                MenuItem angleItem_About_60 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_About_60", "", sPath);
                angleItem_About_60.Header = sData;
                angleItem_About_60.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_About_60_Click);
                menu.Items.Add(angleItem_About_60);

                MenuItem angleItem_13 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_60", "", sPath);
                angleItem_13.Header = sData;
                angleItem_13.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_60_Click);

                if (isSame && rotation == 60)
                    angleItem_13.Icon = img1;
                angleItem_About_60.Items.Add(angleItem_13);

                MenuItem angleItem_14 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_150", "", sPath);
                angleItem_14.Header = sData;
                angleItem_14.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_150_Click);

                if (isSame && rotation == 150)
                    angleItem_14.Icon = img1;
                angleItem_About_60.Items.Add(angleItem_14);

                MenuItem angleItem_15 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_240", "", sPath);
                angleItem_15.Header = sData;
                angleItem_15.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_240_Click);

                if (isSame && rotation == 240)
                    angleItem_15.Icon = img1;
                angleItem_About_60.Items.Add(angleItem_15);

                MenuItem angleItem_16 = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_Angle_330", "", sPath);
                angleItem_16.Header = sData;
                angleItem_16.Click += new RoutedEventHandler(this.menuItem_MonitorAngle_330_Click);

                if (isSame && rotation == 330)
                    angleItem_16.Icon = img1;
                angleItem_About_60.Items.Add(angleItem_16);

                MenuItem horiListItem = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_HorizontalLock", "", sPath);
                horiListItem.Header = sData;
                horiListItem.Click += new RoutedEventHandler(this.menuItem_MonitorHorizontalLock_Click);

                // The lock icons show this monitor's own flags at the moment the menu is built.
                // The click handlers toggle every selected monitor, so the icon reflects only this
                // one.
                if (this.horizontalLock)
                    horiListItem.Icon = img2;
                else
                    horiListItem.Icon = null;
                menu.Items.Add(horiListItem);

                MenuItem verListItem = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_VerticalLock", "", sPath);
                verListItem.Header = sData;
                verListItem.Click += new RoutedEventHandler(this.menuItem_MonitorVerticalLock_Click);

                if (this.verticalLock)
                    verListItem.Icon = img3;
                else
                    verListItem.Icon = null;
                menu.Items.Add(verListItem);

                MenuItem angleListItem = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_AngleLock", "", sPath);
                angleListItem.Header = sData;
                angleListItem.Click += new RoutedEventHandler(this.menuItem_MonitorAngleLock_Click);
                if (this.angleLock)
                    angleListItem.Icon = img4;
                else
                    angleListItem.Icon = null;
                menu.Items.Add(angleListItem);

                MenuItem changeDisplayModelItem = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_ChangeDisplayMode", "", sPath);
                changeDisplayModelItem.Header = sData;
                changeDisplayModelItem.Click += new RoutedEventHandler(this.menuItem_ChangeDisplayMode_Click);
                menu.Items.Add(changeDisplayModelItem);

                MenuItem moveToBackItem = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_MoveToBack", "", sPath);
                moveToBackItem.Header = sData;
                moveToBackItem.Click += new RoutedEventHandler(this.menuItem_MonitorMoveToBack_Click);
                menu.Items.Add(moveToBackItem);

                MenuItem removeMonitorItem = new MenuItem();
                sData = UtilityDll.ReadIniData("Menu_Input", "MenuItem_RemoveMonitor", "", sPath);
                removeMonitorItem.Header = sData;
                removeMonitorItem.Click += new RoutedEventHandler(this.menuItem_RemoveMonitor_Click);
                menu.Items.Add(removeMonitorItem);

                // Assigning the menu and then setting IsOpen shows it immediately, at the current
                // mouse position.
                attachMonitor.ContextMenu = menu;
                attachMonitor.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Moves the selected monitors to the front of gui.displayWall.monitors, keeping their
        /// relative order, then redraws.
        /// </summary>
        public void menuItem_MonitorMoveToBack_Click(Object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            List<Monitor> tmpMonitors = new List<Monitor>();
            int MonitorCount = gui.displayWall.monitors.Count;
            // Scanning from the end collects the selected monitors in reverse wall order.
            for (int i = MonitorCount - 1; i >= 0; i--)
            {
                for (int j = 0; j < gui.WallView_.selectedMonitors.Count; j++)
                {
                    if (gui.displayWall.monitors[i] == gui.WallView_.selectedMonitors[j])
                    {
                        tmpMonitors.Add(gui.displayWall.monitors[i]);
                    }
                }
            }
            // Removal also runs from the end, so RemoveAt does not shift indexes that are still to
            // be visited.
            for (int i = MonitorCount - 1; i >= 0; i--)
            {
                for (int j = 0; j < tmpMonitors.Count; j++)
                {
                    if (gui.displayWall.monitors[i] == tmpMonitors[j])
                    {
                        gui.displayWall.monitors.RemoveAt(i);
                        break;
                    }
                }
            }
            // Inserting each at index 0 undoes the reversal, so the selection keeps its order at
            // the front. Wall [A,B,C,D] with B and D selected gives tmp [D,B], then [A,C], then
            // [D,A,C], then [B,D,A,C].
            for (int k = 0; k < tmpMonitors.Count; k++)
            {
                gui.displayWall.monitors.Insert(0, tmpMonitors[k]);
            }
            gui.redrawCanvas();

        }
        /// <summary>
        /// gui.WallView_.removeMonitor fills devList through ref. Each entry is then passed to
        /// gui.Monitor_.UpdateSelectGrid, followed by a single redraw.
        /// </summary>
        public void menuItem_RemoveMonitor_Click(Object sender, RoutedEventArgs e)
        {
            List<uint> devList = new List<uint>();
            gui.WallView_.removeMonitor(ref devList);
            for (int i = 0; i < devList.Count; i++)
            {
                gui.Monitor_.UpdateSelectGrid(devList[i]);
            }
            gui.redrawCanvas();
        }

        /// <summary>
        /// These group headers only open their sub-menus; clicking one changes nothing.
        /// </summary>
        public void menuItem_MonitorAngle_About_0_Click(Object sender, RoutedEventArgs e)
        {

        }

        public void menuItem_MonitorAngle_About_30_Click(Object sender, RoutedEventArgs e)
        {

        }

        public void menuItem_MonitorAngle_About_45_Click(Object sender, RoutedEventArgs e)
        {

        }

        public void menuItem_MonitorAngle_About_60_Click(Object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Each angle item hands its fixed angle to gui.WallView_.rotateMonitor and then redraws;
        /// this monitor's own fields are not set here.
        /// </summary>
        public void menuItem_MonitorAngle_0_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(0);
            gui.redrawCanvas();
        }

        public void menuItem_MonitorAngle_90_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(90);
            gui.redrawCanvas();
        }

        public void menuItem_MonitorAngle_180_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(180);
            gui.redrawCanvas();
        }

        public void menuItem_MonitorAngle_270_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(270);
            gui.redrawCanvas();
        }

        public void menuItem_MonitorAngle_30_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(30);
            gui.redrawCanvas();
        }

        public void menuItem_MonitorAngle_120_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(120);
            gui.redrawCanvas();
        }

        public void menuItem_MonitorAngle_210_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(210);
            gui.redrawCanvas();
        }

        public void menuItem_MonitorAngle_300_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(300);
            gui.redrawCanvas();
        }

        public void menuItem_MonitorAngle_45_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(45);
            gui.redrawCanvas();
        }

        public void menuItem_MonitorAngle_135_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(135);
            gui.redrawCanvas();
        }

        public void menuItem_MonitorAngle_225_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(225);
            gui.redrawCanvas();
        }

        public void menuItem_MonitorAngle_315_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(315);
            gui.redrawCanvas();
        }

        public void menuItem_MonitorAngle_60_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(60);
            gui.redrawCanvas();
        }

        public void menuItem_MonitorAngle_150_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(150);
            gui.redrawCanvas();
        }

        public void menuItem_MonitorAngle_240_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(240);
            gui.redrawCanvas();
        }

        public void menuItem_MonitorAngle_330_Click(Object sender, RoutedEventArgs e)
        {
            gui.WallView_.rotateMonitor(330);
            gui.redrawCanvas();
        }

        /// <summary>
        /// Flips the flag on every selected monitor independently, so a mixed selection stays
        /// mixed, with each value inverted. No redraw follows.
        /// </summary>
        public void menuItem_MonitorHorizontalLock_Click(Object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < gui.WallView_.selectedMonitors.Count; i++)
            {
                Monitor monitor = gui.WallView_.selectedMonitors[i];
                monitor.horizontalLock = !monitor.horizontalLock;
            }
        }

        /// <summary>
        /// Same per-monitor toggle for the vertical lock; each selected monitor's flag is inverted
        /// on its own.
        /// </summary>
        public void menuItem_MonitorVerticalLock_Click(Object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < gui.WallView_.selectedMonitors.Count; i++)
            {
                Monitor monitor = gui.WallView_.selectedMonitors[i];
                monitor.verticalLock = !monitor.verticalLock;
            }
        }

        /// <summary>
        /// Same per-monitor toggle for the angle lock, over the whole selection.
        /// </summary>
        public void menuItem_MonitorAngleLock_Click(Object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < gui.WallView_.selectedMonitors.Count; i++)
            {
                Monitor monitor = gui.WallView_.selectedMonitors[i];
                monitor.angleLock = !monitor.angleLock;
            }
        }

        /// <summary>
        /// Preselects a mode from the selection, lets the dialog choose one, applies it to the
        /// selection, then sends one output mask per affected device through the SDK. Any device
        /// failure rolls the in-memory modes back.
        /// </summary>
        public void menuItem_ChangeDisplayMode_Click(Object sender, RoutedEventArgs e)
        {
            // Both flags start true, so an empty selection preselects HDMI. A DVI monitor clears
            // sameToHdmi, an HDMI monitor clears sameToDvi, None clears both, and any other enum
            // value leaves both as they are.
            Boolean sameToHdmi = true;
            Boolean sameToDvi = true;
            int i;
            //弹出一个类似菜单的选择对话框

            for (i = 0; i < gui.WallView_.selectedMonitors.Count; i++)
            {
                Monitor pMonitor = gui.WallView_.selectedMonitors[i];
                if (pMonitor.displayMode == DisplayMode.DisplayMode_DVI)
                {
                    sameToHdmi = false;
                }
                else if (pMonitor.displayMode == DisplayMode.DisplayMode_HDMI)
                {
                    sameToDvi = false;
                }
                else if (pMonitor.displayMode == DisplayMode.DisplayMode_None)
                {
                    sameToDvi = false;
                    sameToHdmi = false;
                }
            }
            GUII.Dlg.ChangeDisplayMode modeDlg = new GUII.Dlg.ChangeDisplayMode();
            if (sameToHdmi == true)
            {
                modeDlg.SetDisplayMode(DisplayMode.DisplayMode_HDMI);
            }
            else if (sameToDvi == true)
            {
                modeDlg.SetDisplayMode(DisplayMode.DisplayMode_DVI);
            }
            else
            {
                modeDlg.SetDisplayMode(DisplayMode.DisplayMode_None);
            }

            List<UInt32> devIdList = new List<uint>();
            // Nothing is changed unless the dialog returns true; cancelling or closing leaves
            // every mode as it was.
            if (modeDlg.ShowDialog() == true)
            {
                SeldeNexSDK pSeldeNexSDK = SeldeNexSDK.GetInst();
                // Old modes are saved per port Id before being overwritten, so a device failure
                // can restore them. Dictionary.Add throws if two selected monitors share an Id.
                Dictionary<UInt32, DisplayMode> tmpMap = new Dictionary<uint, DisplayMode>();
                for (int u = 0; u < gui.WallView_.selectedMonitors.Count; u++)
                {
                    Monitor monitor = gui.WallView_.selectedMonitors[u];
                    tmpMap.Add(monitor.Id, monitor.displayMode);
                }
                for (int m = 0; m < gui.WallView_.selectedMonitors.Count; m++)
                {
                    Monitor pMonitor = gui.WallView_.selectedMonitors[m];
                    // Every selected monitor takes the dialog's choice before any device call, so
                    // the mask loop below already sees the new modes.
                    pMonitor.displayMode = modeDlg.GetDisplayMode();
                }
                // Loops from 1 through the SDK's device count. statisticsDevId adds a device
                // number once when at least one selected monitor belongs to it, so devIdList holds
                // the selection's devices in ascending order.
                int deviceAllCount = SeldeNexModel.GetInst().GetDeviceCount();
                for (uint devId = 1; devId <= deviceAllCount; ++devId)
                {
                    this.statisticsDevId(devId, devIdList);
                }
                for (int i1 = 0; i1 < devIdList.Count; ++i1)
                {
                    // The mask starts at 0 for each device and covers every wall monitor on that
                    // device, selected or not. HDMI sets bit (Id - 1) % 4 and DVI clears it, so an
                    // unset bit means DVI or another mode. Id 1 HDMI, Id 2 DVI and Id 3 HDMI give
                    // bits 0 and 2, mask 5; Id 5 folds onto bit 0, like Id 1.
                    uint devOutputIds = 0;
                    for (int i2 = 0; i2 < gui.displayWall.monitors.Count; i2++)
                    {
                        Monitor pMonitor = gui.displayWall.monitors[i2];
                        if (pMonitor.devId == devIdList[i1])
                        {
                            // Id is unsigned, so an Id of 0 wraps to 4294967295 and lands on bit
                            // 3, since the remainder is 3.
                            uint outputId = (pMonitor.Id - 1) % 4;
                            if (pMonitor.displayMode == DisplayMode.DisplayMode_DVI)
                            {
                                if (outputId == 0)
                                {
                                    devOutputIds &= ~(uint)(0x1);
                                }
                                else if (outputId == 1)
                                {
                                    devOutputIds &= ~(uint)(0x2);
                                }
                                else if (outputId == 2)
                                {
                                    devOutputIds &= ~(uint)(0x4);
                                }
                                else if (outputId == 3)
                                {
                                    devOutputIds &= ~(uint)(0x8);
                                }

                            }
                            else if (pMonitor.displayMode == DisplayMode.DisplayMode_HDMI)
                            {
                                if (outputId == 0)
                                {
                                    devOutputIds |= (uint)(0x1);
                                }
                                else if (outputId == 1)
                                {
                                    devOutputIds |= (uint)(0x2);
                                }
                                else if (outputId == 2)
                                {
                                    devOutputIds |= (uint)(0x4);
                                }
                                else if (outputId == 3)
                                {
                                    devOutputIds |= (uint)(0x8);
                                }
                            }
                        }
                    }
                    // The first failing device stops the loop. An error dialog is shown, every
                    // selected monitor's mode is restored from tmpMap, and the method returns
                    // without the success message. Devices sent before the failing one are not
                    // sent again.
                    if (pSeldeNexSDK.SeldeNex_ChangeDisplayMode(devIdList[i1], devOutputIds) == false)
                    {
                       
                        string tipInfStr = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_Change_Display_Mode_FAIL);
                        GUII.Dlg.TipDlg tipDlg = new GUII.Dlg.TipDlg();
                        tipDlg.SetInfor(tipInfStr);
                        tipDlg.Activate();
                        tipDlg.Focus();
                        tipDlg.ShowDialog();
                        for (int u = 0; u < gui.WallView_.selectedMonitors.Count; u++)
                        {
                            Monitor monitor = gui.WallView_.selectedMonitors[u];
                            monitor.displayMode = tmpMap[monitor.Id];
                        }
                        return;
                    }
                }
                // Reached only when every device in devIdList accepted its mask; a modal dialog
                // confirms the change.
                string curInfo = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_Change_Display_Mode_OK);
                GUII.Dlg.TipDlg curTipDlg = new GUII.Dlg.TipDlg();
                curTipDlg.SetInfor(curInfo);
                curTipDlg.Activate();
                curTipDlg.Focus();
                curTipDlg.ShowDialog();


            }
        }
        /// <summary>
        /// Appends devId at most once per call, on the first selected monitor with that device
        /// number. A device with no selected monitor is not added.
        /// </summary>
        private void statisticsDevId(uint devId, List<uint> devIdList)
        {
            for (int m = 0; m < gui.WallView_.selectedMonitors.Count; m++)
            {
                Monitor pMonitor = gui.WallView_.selectedMonitors[m];
                if (pMonitor.devId == devId)
                {
                    devIdList.Add(pMonitor.devId);
                    return;
                }
            }

        }
        #endregion

    }

}
