/*
 * A Canvas subclass with a null background, whose render override only calls the base Canvas
 * rendering.
 */
using System.Windows.Controls;
using System.Windows.Media;


namespace XSpliteS.GUII
{
    class CanvasDrawing: Canvas
    {
        public CanvasDrawing()
            : base()
        {
            // With a null background, WPF does not hit-test the canvas's empty areas.
            base.Background = null;
        }


        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
          base.OnRender(drawingContext);
        }
    }//end of class
}//end of namespace.
