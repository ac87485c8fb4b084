/*
 * Models one display as shapes on a WPF Canvas: a coloured frame, an image inside the bezels, a
 * rounded link tab, the display's number and an optional selection tint. The constructors fix the
 * size, make all four bezels a twenty-fourth of the width and load the image once. setPosition
 * keeps the tab centre, subOutputId, at a fixed offset from the position, so later draws and the
 * curves that end there follow the display when it moves. Bounds and inner-frame edges come from
 * VisualElement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace XSpliteS.Model
{
 	public class  Display : VisualElement
    {
    /// <summary>
    /// Size of the link tab in canvas units; draw offsets the tab by half of each (50 and 20), so
    /// subOutputId marks its centre.
    /// </summary>
    public  const double attach_Width = 100.0F ;
		public const double attach_Height = 40.0F ;
		public override void setPosition(double x, double y)
        {
            // The tab centre gets the same x and a y 115 smaller, which is higher on a Canvas
            // whose y axis points down; moving to (300, 400) puts it at (300, 285).
            base.setPosition(x, y);
            subOutputId.x = x - 0;
            subOutputId.y = y - 115;
        }
        /// <summary>
        /// Only setPosition updates this, so assigning position directly leaves the tab where it
        /// was.
        /// </summary>
        public Vec2 subOutputId = new Vec2();
		/// <summary>
		/// Loaded once per instance and reused by every draw through a new ImageBrush.
		/// </summary>
		private BitmapImage m_bitmapImage;
		private String m_path = Global.App_path+"/Images/monitor.png";
		
		
		
		/// <summary>
		/// Default display is 240 by 160 at the origin, so each bezel is 240 / 24 = 10 units.
		/// </summary>
		public Display()
        {
            this.position = new Vec2(0, 0);
            this.m_width = 240;
            this.m_height =160;
             // Calling setPosition rather than only assigning the field also places subOutputId,
             // at (0, -115).
             this.setPosition(0, 0);
            bezelTop = m_width / 24;
            bezelBottom = bezelTop;
            bezelLeft = bezelTop;
            bezelRight = bezelTop;

			ImageBrush textureBrush = new ImageBrush();
            m_bitmapImage = new BitmapImage(new Uri(m_path, UriKind.Absolute));
        }

        /// <summary>
        /// width is an int here, so width / 24 is integer division: a 250-wide display gets 10-unit
        /// bezels and the remainder is dropped.
        /// </summary>
        public Display(Vec2 position, int width, int height)
        {
            this.position = position;
            this.m_width = width;
            this.m_height = height;
             this.setPosition(position.x, position.y);
            bezelTop = width / 24;
            bezelBottom = bezelTop;
            bezelLeft = bezelTop;
            bezelRight = bezelTop;
			ImageBrush textureBrush = new ImageBrush();
             m_bitmapImage = new BitmapImage(new Uri(m_path, UriKind.Absolute));
        }

        /// <summary>
        /// Inner edges in absolute coordinates: the local extent is shifted by position and pulled
        /// in by the bezel, so min edges add the bezel and max edges subtract it; position x 100,
        /// local xmin -120 and bezel 10 give -10.
        /// </summary>
        public double getXminWithFrame()
        {
            return this.position.x + this.getLocalXmin() + this.bezelLeft;
        }
        public double getXmaxWithFrame()
        {
            return this.position.x + this.getLocalXmax() - this.bezelRight;
        }
        public double getYminWithFrame()
        {
            return this.position.y + this.getLocalYmin() + this.bezelTop;
        }
        public double getYmaxWithFrame()
        {
            return this.position.y + this.getLocalYmax() - this.bezelBottom;
        }
        
        /// <summary>
        /// Adds new shapes to context back to front: frame, link tab, image, number, then the
        /// selection tint; Canvas paints later children on top, so reordering the Add calls changes
        /// what covers what. Nothing is added unless the physical bounds have positive width and
        /// height.
        /// </summary>
        public override void draw(Canvas context, bool isSelected, double scale, int bezelColour,uint DeviceId)
        {
            System.Windows.Shapes.Rectangle backGround = new System.Windows.Shapes.Rectangle();

            double x = this.getXmin();
            double x1 = this.getXmax();
            double y = this.getYmin();
            double y1 = this.getYmax();

            // Rectangle resolves to the project's own bounds type (it has width()), which is why
            // the WPF shapes are written fully qualified.
            Rectangle physicalBounds = this.getPhysicalBounds();

            if (physicalBounds.width() > 0 && physicalBounds.height() > 0)
            {
            	//draw skeleton frame(bottom left right) 
                Color bezelColor = Color.FromRgb((byte)230, (byte)109, (byte)34);

                Color insideColor = Color.FromRgb((byte)0, (byte)0, (byte)0);
                double dx = x; 
                double dy = y; 
                double dx1 = x1 ; 
                double dy1 = y1;

                Brush brushBorder = new SolidColorBrush(bezelColor);

                // Fills the whole outer bounds; the image added later covers only the inner frame,
                // so the band it leaves uncovered shows as the bezel.
                System.Windows.Shapes.Rectangle skeleton_frame = new System.Windows.Shapes.Rectangle();
                skeleton_frame.Stroke = brushBorder;
                skeleton_frame.Fill = brushBorder;
                skeleton_frame.HorizontalAlignment = HorizontalAlignment.Left;
                skeleton_frame.VerticalAlignment = VerticalAlignment.Center;
                skeleton_frame.Height = y1 - y;
                skeleton_frame.Width = (x1 - x) ;  
                Canvas.SetLeft(skeleton_frame, x);
                Canvas.SetRight(skeleton_frame, x1);
                Canvas.SetTop(skeleton_frame, y);
                Canvas.SetBottom(skeleton_frame, y1);

                context.Children.Add(skeleton_frame);
                //drew bezelAttatch
                 System.Windows.Shapes.Rectangle sub_output_attach = new System.Windows.Shapes.Rectangle();
        		sub_output_attach.Width = attach_Width;
        		sub_output_attach.Height = attach_Height;
        
                 sub_output_attach.RadiusX = sub_output_attach.RadiusY = 10.0;
                 sub_output_attach.Stroke = Brushes.Black;
                 sub_output_attach.Fill = Brushes.Red;
                 sub_output_attach.HorizontalAlignment = HorizontalAlignment.Left;
                 sub_output_attach.VerticalAlignment = VerticalAlignment.Center;
                   Color colbg2=Color.FromArgb(255,85,85,85);
                 Brush brushBk2=new SolidColorBrush(colbg2);
                 sub_output_attach.Stroke=brushBk2;
                 sub_output_attach.Fill=brushBk2;
          		 
                // Half the tab's width and height are subtracted so the tab is centred on
                // subOutputId.
                Canvas.SetLeft(sub_output_attach, subOutputId.x - 50);
                Canvas.SetTop(sub_output_attach, subOutputId.y - 20);

                context.Children.Add(sub_output_attach);
                
				ImageBrush textureBrush = new ImageBrush();
                textureBrush.ImageSource = m_bitmapImage;
                backGround.Fill = textureBrush;
                backGround.Stretch = Stretch.UniformToFill;
                backGround.HorizontalAlignment = HorizontalAlignment.Left;
                backGround.VerticalAlignment = VerticalAlignment.Center;
                backGround.Height = getBottomInnerFrame() - getTopInnerFrame(); 
                backGround.Width = getRightInnerFrame() - getLeftInnerFrame(); 
                Canvas.SetLeft(backGround, getLeftInnerFrame());
                Canvas.SetTop(backGround, getTopInnerFrame());

                context.Children.Add(backGround);
                
                // On-screen frame width: a 240-wide display at scale 0.5 gives 120 and 30-point
                // text, at 0.2 it gives 48 and 20-point text; below 30, or at a scale of 0.15 or
                // less, no number is drawn.
                double frameWidthUnScaled = (x1 - x) * scale;

                 Vec2 pos = new Vec2();
                pos.x = x;
                pos.y = y;
               
                if (frameWidthUnScaled >= 80.0)//大屏的时候输出ID是大文本
                {
                    if (scale > 0.15f) textOut_DisplayId(context, pos, backGround.Width, scale, DeviceId, true);//正常情况下屏幕帧的字
                }
                else if (frameWidthUnScaled >= 30.0)
                {
                    if (scale > 0.15f) textOut_DisplayId(context, pos, backGround.Width, scale, DeviceId, false);
                }
                 

                //描绘选中帧
                if (isSelected)
                {
                    // Same size and place as the image; alpha 120 of 255 lets the image show
                    // through the green.
                    System.Windows.Shapes.Rectangle backGround_selected = new System.Windows.Shapes.Rectangle();
		      
                backGround_selected.Stretch = Stretch.UniformToFill;
                backGround_selected.HorizontalAlignment = HorizontalAlignment.Left;
                backGround_selected.VerticalAlignment = VerticalAlignment.Center;
                backGround_selected.Height = getBottomInnerFrame() - getTopInnerFrame(); 
                backGround_selected.Width = getRightInnerFrame() - getLeftInnerFrame(); 
                Canvas.SetLeft(backGround_selected, getLeftInnerFrame());
                Canvas.SetTop(backGround_selected, getTopInnerFrame());

                Color convid=Color.FromArgb(120,0,255,0);                 
                Brush brushid=new SolidColorBrush(convid);  
                
                backGround_selected.Stroke=brushid;
                backGround_selected.Fill=brushid;
                  context.Children.Add(backGround_selected);
                    double miniWidthFrame = (x1 - x) * scale;
                    if (miniWidthFrame >= 34.0)
                    {
                        Vec2 stateMark = new Vec2();
                        stateMark.x = x;
                        stateMark.y = y;
                    }
                }
                
                
        
        
            }
        }
        
         /// <summary>
         /// Puts the number just inside the top-left bezel and scales it by 1 / scale about its
         /// top-left corner, so at scale 0.5 the text is twice as large in canvas units, which
         /// offsets a canvas shown at that scale.
         /// </summary>
         private void textOut_DisplayId(Canvas context, Vec2 pos, double frameWidth, double scale, uint DeviceId, bool large)
        {
             TextBlock dis_id = new TextBlock();
             dis_id.Text = DeviceId.ToString();
             dis_id.Background = Brushes.Transparent;
             dis_id.HorizontalAlignment = HorizontalAlignment.Center;

             if (large)
             {
                 dis_id.FontSize = 30;
             }
             else
             {
                 dis_id.FontSize = 20;
             }
             dis_id.Foreground = Brushes.White;
             double x = pos.x + bezelLeft;
             double y = pos.y + bezelTop ;
             Canvas.SetLeft(dis_id, x);
             Canvas.SetTop(dis_id, y);

             ScaleTransform m_tagScaleTransform = new ScaleTransform();
             m_tagScaleTransform.CenterX = 0;
             m_tagScaleTransform.CenterY = 0;
             m_tagScaleTransform.ScaleX = m_tagScaleTransform.ScaleY = 1 / scale;
             dis_id.RenderTransform = m_tagScaleTransform;
             context.Children.Add(dis_id);
        }
 	}
}
