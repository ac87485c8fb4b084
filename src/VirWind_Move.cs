/*
 * Makes a Thumb that drags its DataContext control around a Canvas by adding each drag delta to
 * the control's Canvas.Left and Canvas.Top.
 */
using System.Windows;
using System.Windows.Controls;

namespace XSpliteS
{
    public class VirWind_Move : System.Windows.Controls.Primitives.Thumb
    {
        public VirWind_Move()
        {

            DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(MoveThumb_DragDelta);
        }


        private void MoveThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Nothing moves unless DataContext is a Control; an unset Canvas.Left or Top reads as
            // NaN and stays NaN after the add.
            Control designerItem = this.DataContext as Control;

            if (designerItem != null)
            {
                var left = System.Windows.Controls.Canvas.GetLeft(designerItem);
                var top = System.Windows.Controls.Canvas.GetTop(designerItem);

                System.Windows.Controls.Canvas.SetLeft(designerItem, left + e.HorizontalChange);
                System.Windows.Controls.Canvas.SetTop(designerItem, top + e.VerticalChange);

            }

        }

    }
}
