/*
 * Makes a Thumb that resizes its DataContext control on a Canvas from the edge or corner given by
 * the thumb's own alignment. Only ResizeThumb_DragDelta is attached to DragDelta. It changes
 * Height and Width and shifts Canvas.Top or Left so that the opposite edge stays put, limiting
 * each shrink to the room left above MinHeight or MinWidth.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace XSpliteS
{
    public class VirWind_Resize : System.Windows.Controls.Primitives.Thumb
    {
        public VirWind_Resize()
        {

            DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(ResizeThumb_DragDelta);
        }


        private void MoveThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Control designerItem = this.DataContext as Control;

            if (designerItem != null)
            {
                var left = System.Windows.Controls.Canvas.GetLeft(designerItem);
                var top = System.Windows.Controls.Canvas.GetTop(designerItem);

                System.Windows.Controls.Canvas.SetLeft(designerItem, left + e.HorizontalChange);
                System.Windows.Controls.Canvas.SetTop(designerItem, top + e.VerticalChange);

            }

        }



        private void ResizeThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Control designerItem = this.DataContext as Control;

            if (designerItem != null)
            {
                double deltaVertical, deltaHorizontal;

                switch (this.VerticalAlignment)
                {
                    case System.Windows.VerticalAlignment.Bottom:
                        // A bottom thumb grows the control as it moves down. Dragging up 30 with
                        // ActualHeight 100 and MinHeight 80 gives Min(30, 20) = 20, so Height
                        // drops by only 20.
                        deltaVertical = Math.Min(-e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);
                        // Height must hold an explicit value; an auto Height is NaN and stays NaN
                        // after the subtraction.
                        designerItem.Height = designerItem.Height - deltaVertical;
                        break;
                    case System.Windows.VerticalAlignment.Top:
                        // A top thumb moves Canvas.Top down by the same amount that Height
                        // shrinks, which keeps the bottom edge in place.
                        deltaVertical = Math.Min(e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);
                        System.Windows.Controls.Canvas.SetTop(designerItem, System.Windows.Controls.Canvas.GetTop(designerItem) + deltaVertical);
                        designerItem.Height = designerItem.Height - deltaVertical;
                        break;
                    // Center or Stretch leaves the height alone, so a thumb aligned on only one
                    // axis resizes along that axis alone.
                    default:
                        break;
                }



                switch (this.HorizontalAlignment)
                {
                    case System.Windows.HorizontalAlignment.Left:
                        deltaHorizontal = Math.Min(e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        System.Windows.Controls.Canvas.SetLeft(designerItem, System.Windows.Controls.Canvas.GetLeft(designerItem) + deltaHorizontal);
                        designerItem.Width = designerItem.Width - deltaHorizontal;
                        break;
                    case System.Windows.HorizontalAlignment.Right:
                        // Right mirrors Bottom: dragging right 15 gives Min(-15, ...) = -15, so
                        // Width grows by 15.
                        deltaHorizontal = Math.Min(-e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        designerItem.Width = designerItem.Width - deltaHorizontal;
                        break;
                    default:
                        break;
                }
            }
            // The event is marked handled even when DataContext is not a Control.
            e.Handled = true;
        }
    }
}
