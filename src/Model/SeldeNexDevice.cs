/*
 * Models one device drawn on a Canvas as a 600 by 190 image body with an input tab above it, four
 * output tabs below, and four Display objects, each joined to its output tab by a Bezier curve.
 * The constructor and InitPosition lay the tabs and displays out from the body's edges.
 * setPosition recomputes the tabs and moves every display by the body's displacement, so the group
 * stays together. draw colours the input tab from the device mode the SDK reports and stores that
 * tab for the hit test and the right-click menu, whose only item opens the mode dialog for devId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Input;

namespace XSpliteS.Model
{
 	public class SeldeNexDevice :VisualElement
 	{
 		public const double attach_Width = 100.0F ;
		public const double attach_Height = 40.0F ;
		/// <summary>
		/// Spacing between output tab centres; four slots of 130 make the 520 in the layout
		/// formula.
		/// </summary>
		public const double attach_wid_gap=130.0f;//附属物之间的宽度
		
        private BitmapImage m_devBitmap;
 		/// <summary>
 		/// draw derives the numbers of this device's four displays from it.
 		/// </summary>
 		public UInt32 devId;
 		/// <summary>
 		/// Input tab from the latest draw with positive bounds; while it is null the input hit test
 		/// returns false and the right-click handler does nothing.
 		/// </summary>
 		public System.Windows.Shapes.Rectangle m_monitor_main_attach;
		
		public Vec2 subInputId = new Vec2();
  		public Vec2[] subOutputId = new Vec2[4];
        public Display[] subDisplay =new Display[4];
        public System.Windows.Shapes.Rectangle vContextMenu = new System.Windows.Shapes.Rectangle();
		
 		public SeldeNexDevice(){
 			for( int i=0;i<4;i++) {
 				subOutputId[i] = new Vec2();
 				subDisplay[i]=new Display();
 			}
            // Assigned directly rather than through setPosition, so the layout below is computed
            // from scratch instead of shifted.
            this.position = new Vec2(0, -500);
            bezelTop = 0;
            bezelBottom = bezelTop;
            bezelLeft = bezelTop;
            bezelRight = bezelTop;
           
            String path = Global.App_path+"/Images/device.png";
            BitmapImage newBitmap = new BitmapImage(new Uri(path, UriKind.Absolute));
            double ratio = ((double)newBitmap.Width) / ((double)newBitmap.Height);
            this.m_width = (int)newBitmap.Width;
            this.m_height = (int)newBitmap.Height;
            
            // These replace the image's own size, so the body is always laid out as 600 by 190.
            this.m_width=600;
            this.m_height=190;
            
            m_devBitmap = newBitmap;
            
            double x=0;
            for(int j=0;j<4;j++){
 				// (m_width - 520) / 2 centres four 130-wide slots on the body and + 65 moves to a
 				// slot's middle: with width 600 the centres sit 105, 235, 365 and 495 right of
 				// getXmin(). A y of getYmax() + 25 puts the tab's top, 20 above its centre, 5
 				// units below the body.
 				x = this.getXmin()+(m_width-520f)/2+attach_wid_gap*j+65;
 				subOutputId[j].x=x;
 				subOutputId[j].y=getYmax()+5+20;
 			}
            this.subInputId.x = this.position.x ;
 			this.subInputId.y =  getYmax()-215 ;
           
           // offPos comes from a fresh Display at (0, 0), so disY is -500 + 500 + 0 = 0, and x is
           // -465, -155, 155 and 465 for k = 1 to 4: displays at 785, 1095, 1405 and 1715, 310
           // apart around 1250.
           double disX=1150+100;
            double disY=0;
            for(int k=1;k<=4;k++){
 				Display tmpdis =new Display();
 				tmpdis.Id=(uint)k;
 				Vec2 offPos = subDisplay[k-1].position;
 				disY=position.y+500+offPos.y;
 				x = 260*(k-2)- 130-(2.5-k)*50+offPos.x;
 				tmpdis.setPosition(disX+x, disY);
 				subDisplay[k-1]=tmpdis;
 			}
 		}
 		/// <summary>
 		/// Uses the base setPosition, not this class's override, so displays are laid out afresh
 		/// instead of shifted: each sits 300 below its output tab with x offsets -225, -75, 75 and
 		/// 225, which puts its tab centre 185 below the device's tab.
 		/// </summary>
 		public void InitPosition(double x, double y)
        {
            base.setPosition(x, y);
          
            Vec2 pos = this.position;
            double xoffset = 0;
            for (int i = 0; i < 4; i++)
            {
 				xoffset = this.getXmin()+(m_width-520f)/2+attach_wid_gap*i+65;
 				subOutputId[i].x=xoffset;
 				subOutputId[i].y=this.getYmax()+5+20;
            }
            this.subInputId.x = x +0 ;
 			this.subInputId.y =  getYmax()-215 ;
           
            for (int k = 1; k <= 4; k++)
            {
 				Display tmpdis = subDisplay[k-1];
 				
 				Vec2 offPos = new Vec2();
 				xoffset = 100*(k-2)- 50-(2.5-k)*50;
 				offPos.x=subOutputId[k-1].x+xoffset;
 				offPos.y=subOutputId[k-1].y+300;
 				subDisplay[k-1].position=offPos;
 				tmpdis.setPosition(offPos.x,offPos.y);
 			}


           
        }
        /// <summary>
        /// xReal and yReal are the old first-tab centre minus the new one, read in the first pass
        /// before that tab is overwritten; a move 40 to the right gives xReal -40, which subtract
        /// applies to each display position to shift it by the same 40. Each display's setPosition
        /// then moves its tab centre, so the curves follow.
        /// </summary>
        public override void setPosition(double x,double y)
        {
 			Vec2 oldPos = this.position;
            base.setPosition(x, y);
          
         	Vec2 relativePos = new Vec2();
         	double xReal = 0;
         	double yReal = 0;
         	double xoffset=0;
         	double yoffset=0;
         	for (int i = 0; i < 4; i++)
            {
 				xoffset = this.getXmin()+(m_width-520f)/2+attach_wid_gap*i+65;
 				yoffset=this.getYmax()+5+20;
 				if(i==0){
 					xReal = subOutputId[i].x-xoffset;
 					yReal = subOutputId[i].y - yoffset;
 				}
 				subOutputId[i].x=xoffset;
 				subOutputId[i].y=yoffset;
            }
            this.subInputId.x = x +0 ;
 			this.subInputId.y =  getYmax()-215 ;
           
            for (int j = 0; j < 4; j++)
            {
 				Vec2 pos = subDisplay[j].position;
 				Vec2 absPos = pos.subtract(new Vec2(xReal,yReal));
 				Vec2 newPos= absPos;
 				
  				Console.WriteLine(" relativePos={0}", relativePos.x);
 				subDisplay[j].setPosition(newPos.x,newPos.y);
            }
            
        }
 		
 		/// <summary>
 		/// Adds shapes back to front: input tab, output tabs, body image, name label, selection
 		/// tint, displays, then the curves, which paint over everything before them. Tabs, image
 		/// and label need positive body bounds; the tint, displays and curves are drawn regardless,
 		/// and every display gets the same isSelected and scale.
 		/// </summary>
 		public override void draw(Canvas context, bool isSelected, double scale, int bezelColour,uint DeviceId)
        {
			System.Windows.Shapes.Rectangle backGround = new System.Windows.Shapes.Rectangle();

            double x = this.getXmin();
            double x1 = this.getXmax();
            double y = this.getYmin();
            double y1 = this.getYmax();

            Rectangle physicalBounds = this.getPhysicalBounds();

            if (physicalBounds.width() > 0 && physicalBounds.height() > 0)
            {
                 System.Windows.Shapes.Rectangle monitor_main_attach = new System.Windows.Shapes.Rectangle();
        		monitor_main_attach.Width = attach_Width;
        		monitor_main_attach.Height = attach_Height;
        		
        		// The bounds variables x and y are reused as the tab's top-left corner.
        		Vec2 pos = subInputId;
        		
        		 x = pos.x - 50;
             	 y = pos.y - 20;
        
                 monitor_main_attach.RadiusX = monitor_main_attach.RadiusY = 10.0;
                 monitor_main_attach.Stroke = Brushes.Black;
                 monitor_main_attach.HorizontalAlignment = HorizontalAlignment.Left;
                 monitor_main_attach.VerticalAlignment = VerticalAlignment.Center;
                   Color colbg2=Color.FromArgb(255,85,85,85);
		
		RENTAREN_DEVICE_IP myIp=new RENTAREN_DEVICE_IP();
		SeldeNexModel.GetInst().GetDeviceIP(DeviceId,ref myIp);
		// Red for unknown, then purple, green, blue and grey for the four slave modes in the order
		// tested; any other mode keeps the grey set above.
		EnumDeviceMode _curMode=SeldeNexSDK.GetInst().GetDeviceMode(DeviceId);
		if(_curMode==EnumDeviceMode.DeviceMode_Unknown) {
			colbg2=Color.FromArgb(255,255,0,0);
		}else if(EnumDeviceMode.DeviceMode_Slave_GetLocal_TransferLocal==_curMode){
			colbg2=Color.FromArgb(255,128,0,128);
			
		}else if(EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferLocal==_curMode){	
			colbg2=Color.FromArgb(255,0,255,0);
			
		}else if(EnumDeviceMode.DeviceMode_Slave_GetLocal_TransferCascade==_curMode){
			colbg2=Color.FromArgb(255,0,0,255);
			
		}else if(EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferCascade==_curMode){
			colbg2=Color.FromArgb(255,85,85,85);
		}
                 
                 Brush brushBk=new SolidColorBrush(colbg2);
                 monitor_main_attach.Fill=brushBk;
                 
                Canvas.SetLeft(monitor_main_attach, x);
                Canvas.SetTop(monitor_main_attach, y);
                
                this.m_monitor_main_attach = monitor_main_attach;
                context.Children.Add(monitor_main_attach);
                
                for (int i = 0; i < 4; i++){
	               System.Windows.Shapes.Rectangle monitor_sub_attach = new System.Windows.Shapes.Rectangle();
	        		monitor_sub_attach.Width = attach_Width;
	        		monitor_sub_attach.Height = attach_Height;
	        		
	        		Vec2 tmpOutput = subOutputId[i];
	        		
	        		 x = tmpOutput.x - 50;
	             	 y = tmpOutput.y - 20;
	        
                	monitor_sub_attach.RadiusX = monitor_sub_attach.RadiusY = 10.0;
               		 monitor_sub_attach.Stroke = Brushes.Red;
              		 monitor_sub_attach.Fill = Brushes.Red;
                	 monitor_sub_attach.HorizontalAlignment = HorizontalAlignment.Left;
                	 monitor_sub_attach.VerticalAlignment = VerticalAlignment.Center;
                 
                   Color colbg3=Color.FromArgb(255,85,85,85);
	                Brush brushBk3=new SolidColorBrush(colbg3);
	                monitor_sub_attach.Stroke=brushBk3;
	                monitor_sub_attach.Fill=brushBk3;
                		
                	Canvas.SetLeft(monitor_sub_attach, x);
                	Canvas.SetTop(monitor_sub_attach, y);

                	context.Children.Add(monitor_sub_attach);
                }
            	
				ImageBrush textureBrush = new ImageBrush();
                textureBrush.ImageSource = m_devBitmap;
                backGround.Fill = textureBrush;
                backGround.Stretch = Stretch.Fill;
                backGround.HorizontalAlignment = HorizontalAlignment.Left;
                backGround.VerticalAlignment = VerticalAlignment.Center;
                backGround.Height = getBottomInnerFrame() - getTopInnerFrame(); 
                backGround.Width = getRightInnerFrame() - getLeftInnerFrame(); 
                Canvas.SetLeft(backGround, getLeftInnerFrame());
                Canvas.SetTop(backGround, getTopInnerFrame());
                context.Children.Add(backGround);
                //device's name
                RENTAREN_DEVICE_IP ip=new RENTAREN_DEVICE_IP();

				// The name label appears only when the model returns the device's record; it sits
				// attach_Height / scale above the inner frame, e.g. 80 units at scale 0.5, and is
				// scaled by 1 / scale.
				bool ret = SeldeNexModel.GetInst().GetDeviceIP(DeviceId,ref ip);

				if(ret){
                TransformGroup group=new TransformGroup();
				ScaleTransform scale1=new ScaleTransform();
				
				scale1.CenterX = 0;
				scale1.CenterY = 0;
				scale1.ScaleX =  1.0/scale;
				scale1.ScaleY =  1.0/scale;
				
				group.Children.Add(scale1);
				
                Color convid=Color.FromArgb(50,128,128,100);                 
                Brush brushid=new SolidColorBrush(convid);
				
                TextBlock dev_name=new TextBlock();
                dev_name.HorizontalAlignment=HorizontalAlignment.Center;
				dev_name.RenderTransform=group;
                dev_name.Text=ip.dev_Name;
                
                dev_name.Background=brushid;
                
                Canvas.SetLeft(dev_name,getLeftInnerFrame());
                Canvas.SetTop(dev_name,getTopInnerFrame()-attach_Height/scale);
                dev_name.MinWidth=50;
                dev_name.Height=20;
                context.Children.Add(dev_name);
				}
              this.vContextMenu=backGround;
         
            }

            if (isSelected)
            {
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
                  
                  // vContextMenu ends up as the topmost body rectangle: the overlay when selected,
                  // otherwise the body image.
                  this.vContextMenu=backGround_selected;
            }
            
            for( int i=0;i<4;i++){
            	// devId 1 numbers the displays 1 to 4, devId 3 numbers them 9 to 12.
            	UInt32 tmpId=4*(devId-1)+(uint)(i+1);
            	subDisplay[i].draw(context,isSelected,scale,0,tmpId);
            }
            
            for (int i = 0; i < 4; i++)
            {
 				Display tmpdis = subDisplay[i];
 				// Curve i runs from output tab i to display i's tab centre, both kept current by
 				// setPosition.
 				Vec2 pos1 = subOutputId[i];
 				Vec2 pos2 = tmpdis.subOutputId;
                Path path = getDevice2OutputBezierCurve(pos1, pos2,scale);
                context.Children.Add(path);
            }
            
           
        }
        /// <summary>
        /// Both control points lie at the vertical midpoint, one at the start's x and one at the
        /// end's x, so the line leaves and arrives vertically; from (105, 25) to (-120, 210) they
        /// are (105, 117.5) and (-120, 117.5).
        /// </summary>
        private Path getDevice2OutputBezierCurve(Vec2 pos1, Vec2 pos2,double scaleFactor)
        {
            PathFigure myPathFigure = new PathFigure();
            myPathFigure.StartPoint = new Point(pos1.x, pos1.y);
            Vec2 pos3, pos4;
            pos3 = new Vec2();
            pos4 = new Vec2();
            double deltaY, deltaX;
            deltaY = pos2.y - pos1.y;
            deltaX = pos2.x - pos1.x;

            pos3.x = pos1.x ;
            pos3.y = pos1.y + 2 * deltaY / 4;
            pos4.x = pos2.x ;
            pos4.y = pos1.y + 2 * deltaY / 4;

            BezierSegment myBezierSegment = new BezierSegment();
            myBezierSegment.Point1 = new Point(pos3.x, pos3.y);
            myBezierSegment.Point2 = new Point(pos4.x, pos4.y);
            myBezierSegment.Point3 = new Point(pos2.x, pos2.y);
            myPathFigure.Segments.Add(myBezierSegment);
            List<PathFigure> listPath = new List<PathFigure>();
            listPath.Add(myPathFigure);
            PathGeometry myPathGeometry = new PathGeometry(listPath.ToArray());
            return new Path()
            {
                Stroke = Brushes.Black,
                StrokeThickness = 10*scaleFactor/ scaleFactor,
                Data = myPathGeometry
            };
        }
		   
          
        public Vec2 GetMonitorMainAttachCenter()
        {
            Vec2 pos = new Vec2();
            return pos;
        }

        /// <summary>
        /// Compares against the Canvas position and size of the tab from the last draw, so the
        /// point must be in the same canvas coordinates; the strict comparisons exclude the edges.
        /// </summary>
        public bool IsInMonitorMainAttachRectangle(double clientX, double clientY)
        {
            if (m_monitor_main_attach != null)
            {
                double left = Canvas.GetLeft(this.m_monitor_main_attach);
                double width = m_monitor_main_attach.Width;
                double top = Canvas.GetTop(m_monitor_main_attach);
                double height = m_monitor_main_attach.Height;
                
                if (left < clientX && clientX < left+width && top < clientY && clientY <top+height)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same strict test against the inner-frame edges computed now, so no prior draw is needed.
        /// </summary>
        public bool IsInMonitorBodyRectangle(double clientX,double clientY)
        {
            double left, right, top, bottom;
            left = this.getLeftInnerFrame(); 
            right = this.getRightInnerFrame();
            top = this.getTopInnerFrame();
            bottom = this.getBottomInnerFrame();

            if (left < clientX && clientX < right && top < clientY && clientY < bottom)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Body bounds combined through union with each display's bounds; getPhysicalBounds below
        /// stays body-only, which is the box draw tests.
        /// </summary>
        public Rectangle getWholePhysicalBounds(){
        	Rectangle bounds = base.getPhysicalBounds();
        	for (int i = 0; i < 4; i++)
            {
                Rectangle  rectOutPut = subDisplay[i].getPhysicalBounds(); 
                bounds.union(rectOutPut);
            }
          	return bounds;
        }
        public override Rectangle getPhysicalBounds() {
            Rectangle bounds = base.getPhysicalBounds();
            return bounds;
        }

		/// <summary>
		/// Marks the event handled so it stops routing, then attaches a new one-item menu to the
		/// input tab and opens it at once, replacing any earlier menu.
		/// </summary>
		public void Window_MouseRightButtonDown(object sender, MouseButtonEventArgs e){
        		e.Handled=true;
        		System.Windows.Shapes.Rectangle sh=this.m_monitor_main_attach;
				if(sh!=null ){
				string menuText="属性";
				
				// Item text comes from section Menu_Input, key MenuItem_2 of the language file
				// named by Global.languageId, with an empty default, and replaces the literal
				// above.
				string filepath=Global.App_path+"/Data/Language/"+Global.languageId+".txt";
				menuText=UtilityDll.ReadIniData("Menu_Input","MenuItem_2","",
				filepath);
			
               ContextMenu cxMenu=new ContextMenu();
               MenuItem menuItem=new MenuItem();
               menuItem.Header=menuText;            
               menuItem.Click +=new RoutedEventHandler(menuItem_DeviceModify_Click);
               cxMenu.Items.Add(menuItem);
               sh.ContextMenu=cxMenu;
               sh.ContextMenu.IsOpen=true;
				}
        }
        
        /// <summary>
        /// Opens the device's mode dialog; there is no link target, so ToDevId is 0.
        /// </summary>
        public void menuItem_DeviceModify_Click(object sender, RoutedEventArgs e){
			e.Handled=true;
			
			uint noTargetDevId=0;
			gui.DevicesView_.setDeviceMode2(this.devId,noTargetDevId);
        }
	}
}
