/*
 * Describes a rectangular element on top of a WPF FrameworkElement by its centre point, an inner
 * frame size and bezel widths on each side. The inner-frame getters add or subtract half of
 * m_width or m_height around the centre. The min/max getters also add the bezels, and
 * getPhysicalBounds packs those outer extremes into a Rectangle. draw is virtual with an empty
 * body, so only a derived class that overrides it renders anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;



namespace XSpliteS.Model
{
    public class VisualElement : FrameworkElement
    {
        /// <summary>
        /// Centre of the element. The field starts null, so it must be assigned before setPosition
        /// or any bounds getter is called.
        /// </summary>
        public Vec2 position;
        public int captureRotation;
        public FlipMode captureFlip;
        public int timings;
        public int m_width;
        public int m_height;
        public uint Id;
        public double screenWidth;
        public double screenHeight;
        public double bezelTop;
        public double bezelBottom;
        public double bezelLeft;
        public double bezelRight;
        

        public Rectangle captureRegion = new Rectangle(0, 0, 1, 1);
        /// <summary>
        /// Width and Height here are the FrameworkElement layout size, separate from m_width and
        /// m_height used by the bounds.
        /// </summary>
        public VisualElement()
        {
            this.Width = 10;
            this.Height = 10;
        }
        public virtual void setPosition(double x, double y)
        {
            position.x = x;
            position.y = y;
        }
        public virtual void draw(Canvas context, bool isSelected, double scale, int bezelColour, UInt32 DeviceId)
        {

        }

        public double getLeftInnerFrame()
        {
            return position.x - (m_width / 2d);
        }
        public double getRightInnerFrame()
        {
            return position.x + (m_width / 2d);
        }
        public double getTopInnerFrame()
        {
            return position.y - (m_height / 2d);
        }
        public double getBottomInnerFrame()
        {
            return position.y + (m_height / 2d);
        }
        /// <summary>
        /// Example: position x 100, m_width 40, bezelLeft 2 and bezelRight 3 give an inner frame
        /// from 80 to 120 and an outer range from 78 to 123.
        /// </summary>
        public double getXmin()
        {
            return position.x + this.getLocalXmin();
        }
        public double getXmax()
        {
            return position.x + this.getLocalXmax();
        }
        public double getYmin()
        {
            return position.y + this.getLocalYmin();
        }
        public double getYmax()
        {
            return position.y + this.getLocalYmax();
        }
        public virtual Rectangle getPhysicalBounds()
        {
            // The Rectangle receives min x, min y, max x and max y in that order.
            return new Rectangle(this.getXmin(), this.getYmin(), this.getXmax(), this.getYmax());
        }
        protected double getLocalXmin()
        {
            return -(bezelLeft + (this.m_width / 2d));
        }
        protected double getLocalXmax()
        {
            return bezelRight + (this.m_width / 2d);
        }
        protected double getLocalYmin()
        {
            return -(bezelTop + (this.m_height / 2d));
        }
        protected double getLocalYmax()
        {
            return bezelBottom + (this.m_height / 2d);
        }
    }
}
