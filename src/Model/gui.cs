/*
 * Holds the designer's shared static state and a few helpers that act on it. That state covers
 * tolerances, file extensions, the current view, the selected input, the canvas, measurement units
 * and the undo position. setCurrentView swaps the active WallView. redrawCanvas and update then
 * draw into mainCanvas using its actual width and height, so mainCanvas must be assigned before
 * any drawing call. selectInput changes the selection and then triggers redrawCanvas, so a new
 * selection is shown right away.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using XSpliteS.GUII;

namespace XSpliteS.Model
{
	public class gui
	{
		public static int MoveTolerance = 4;
		public static int ResizeTolerance = 8;
		public static int SnapDistance = 10;
		public static int MenuDelay = 400;
		public static string[] VideoExtensions =
			new string[] {"mp4","ogg","webm","avi"};
		public static string[] ImageExtensions =
			new string[] {"jpg", "png", "bmp"};
		public static string WallDesignerVersion = "1.0.0";
		public static string layoutName="layout.wdl";
		
		public static bool canvasDirty = true;
		public static bool lastSavedChanges;
		
		public static bool maintainAspectRatio = true;
		public static bool matchSampleResolution = false;
		
		public static Input selectedInput = null;
		
		public static Vec2 mouseDownPosition = null;
		public static bool moveToleranceExceeded = false;
		
		public static Vec2 mouseDownPosition_d=null;			
		public static bool moveToleranceExceeded_d=false;		
		
		public static Canvas mainCanvas;
		public static Grid main_canvas_outer;
		
		public static GUI gui_ = null;
		
		public static DisplayWall displayWall = null;
		
		public static MonitorsDetails monitorDetail_=null;
		
		public static MonitorsPanel Monitor_=null;
		public static DevicePanel DevicePanel_ =null;		
		public static InputSourcePl InputPanel =null;
		public static Window MainWindow= null;	
		
		public static MonitorEntry opt_monitor_entry=new MonitorEntry();
		
		public static State state = State.None;
		
		public static int mediaInputCanvas=0;
		public static int wallLayoutCanvas = 0;
		
		public static WallView currentView = null;
		public static WallView WallView_;
		public static DevicesView DevicesView_;
		
		public static Units measurementUnits = Units.Millimetres;
		
		public static bool isHosted = false;
		
		
		
		public static int popupShowTimeout = 0;
		public static int popupHideTimeout = 0;
		
		public static int popupDragOffset = 0;
		
		public static int popupDragTarget = 0;
		
		public static TourStep currentTourStep = TourStep.None;
		
		public static bool helpLarge = false;
		
		public static int[] undoHistory;
		public static int undoIndex = -1;
		
		
		//Create an array of Bitmap Images to display when showing Test Patterns
		//on the input/output devices in the DeviceManager screen.
		public static BitmapImage[] deviceTestPatterns = new BitmapImage[10];
		
		
		//The current version of the layout.
		public static int version = 0;
		
		public static bool applying = false;
		
		/// <summary>
		/// Converts a user-entered length to millimetres. Millimetres pass through unchanged and
		/// inches are multiplied by 25.4, so "2" in Inches gives 50.8. Any other unit returns 0.
		/// </summary>
		public static double stringToLength(string str) {
			switch( measurementUnits ) {
			case Units.Millimetres:
				return utility.parseFloat( str );
			case Units.Inches:
				return utility.parseFloat( str ) * 25.4;
			default:
				return 0;
			}
		}	
		
		public static void setCurrentView( WallView view ) {
			// Returning early for the same view avoids calling onDeactivate and then onActivate on
			// a view that stays active.
			if( currentView == view ) { return; }
			// The old view is deactivated before currentView changes, so its onDeactivate still
			// runs while it is the current view.
			if( currentView != null ) { currentView.onDeactivate(); }
			currentView = view;
			if( currentView != null ) { currentView.onActivate(); }
		}
		
		public static void redrawCanvas() {
			// Both currentView and DevicesView_ must be set, even in ConfigureDevices where only
			// DevicesView_ draws; if either is null nothing is drawn.
			if(currentView!=null && DevicesView_!=null){

                if (State.ConfigureDevices == state)
                {
                    DevicesView_.drawDisplayDevices(mainCanvas, mainCanvas.ActualWidth, mainCanvas.ActualHeight);
                }
                else
                {
                    currentView.draw(mainCanvas, mainCanvas.ActualWidth, mainCanvas.ActualHeight);
                }
			}
		}

		/// <summary>
		/// Calls currentView.update before drawing. Unlike redrawCanvas, this method does not check
		/// currentView for null, so a view must already be set.
		/// </summary>
		public static void update() {
			currentView.update();

			if( true || canvasDirty ) {
				// The flag is cleared before drawing, so a change marked during draw stays marked
				// for the next call.
				canvasDirty = false;
				double height = mainCanvas.ActualHeight;
				double width = mainCanvas.ActualWidth;
				currentView.draw(mainCanvas, width, height);
			}
		}
		
		/// <summary>
		/// Only slot 0 of the ten-element deviceTestPatterns array is filled. The other slots stay
		/// null.
		/// </summary>
		public static void loadDeviceTestPatterns(){
			//Images\monitor.png
			BitmapImage img0 = new BitmapImage( new Uri( @"Images\monitor.png", UriKind.Relative ) );
			deviceTestPatterns[0] = img0;

		}
		
		/// <summary>
		/// Draws the image as the fill of a black-stroked rectangle whose top-left corner is at x
		/// and y. Negative width or height values are taken as their absolute size. Only position
		/// and size are used here. The rectangle is added to the canvas's children, so clearing
		/// earlier drawings is left to the caller.
		/// </summary>
		public static void drawTransformedImage(Canvas context, BitmapImage image,
			double x, double y, double width, double height, int angle, FlipMode flip){
			System.Windows.Shapes.Rectangle rect = new System.Windows.Shapes.Rectangle();
			rect.Stroke = Brushes.Black;
			rect.HorizontalAlignment = HorizontalAlignment.Left;
			rect.VerticalAlignment = VerticalAlignment.Top;
			rect.Height = Math.Abs(height);
			rect.Width = Math.Abs(width);
			
			ImageBrush brush = new ImageBrush();
			brush.ImageSource = image;
			rect.Fill = brush;
			
			Canvas.SetLeft( rect, x );
			Canvas.SetTop( rect, y );
			
			context.Children.Add( rect );
		}
		
		public static void selectInput( Input input ) {
			// Reselecting the same input returns without a redraw. Passing null clears the
			// selection, and that also redraws.
			if( input == selectedInput ) { return; }
			if( input == null ) {
				selectedInput = null;
			} else {
				selectedInput = input;
			}
			redrawCanvas();
		}
	}
}
