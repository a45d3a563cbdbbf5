/*
 * Resizes the Control held in its DataContext while the thumb is dragged. The thumb's own
 * VerticalAlignment and HorizontalAlignment choose which edge it drags. Top and Left edges shift
 * the Canvas position and shrink the size by the same delta, so the opposite edge stays put.
 * Bottom and Right edges change only the size. Each delta is capped so the item cannot shrink
 * below MinHeight or MinWidth.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WinClient.CustomControls
{
    /// <summary>
    /// Resizes the designed UI/Control by movement of mouse, 
    /// whilst user clicking on the Corner Thumb of the Control (this feature can be used for implement resize feature in the Canvas)
    /// </summary>
    public class ResizeThumb : Thumb
    {
        public ResizeThumb()
        {
            DragDelta += new DragDeltaEventHandler(ResizeThumb_DragDelta);
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Height, Width and the Canvas Top and Left must hold explicit numbers, or the
            // arithmetic below yields NaN.
            if (DataContext is Control designerItem)
            {
                double deltaVertical, deltaHorizontal, left;

                switch (VerticalAlignment)
                {
                    case VerticalAlignment.Bottom:
                        // Dragging down gives a positive VerticalChange, so the negated delta
                        // grows the height. With ActualHeight 100 and MinHeight 40, dragging up by
                        // 80 gives min(80, 60) = 60, leaving a height of 40.
                        deltaVertical = Math.Min(-e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);
                        designerItem.Height = designerItem.Height - deltaVertical;
                        break;
                    case VerticalAlignment.Top:
                        // Dragging the top edge down by 30 moves Top down 30 and cuts Height by
                        // 30. The cap stops Top from moving past the point where MinHeight would
                        // be reached.
                        deltaVertical = Math.Min(e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);
                        Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + deltaVertical);
                        designerItem.Height = designerItem.Height - deltaVertical;
                        break;
                    default:
                        break;
                }

                switch (HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        // Works like the top edge, on the horizontal axis: Left moves by the
                        // capped delta and Width shrinks by the same amount.
                        deltaHorizontal = Math.Min(e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        left = Canvas.GetLeft(designerItem);
                        Canvas.SetLeft(designerItem, left + deltaHorizontal);
                        designerItem.Width = designerItem.Width - deltaHorizontal;
                        break;
                    case HorizontalAlignment.Right:
                        // Negated like the bottom edge, so dragging right widens the item.
                        deltaHorizontal = Math.Min(-e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        designerItem.Width = designerItem.Width - deltaHorizontal;
                        break;
                    default:
                        break;
                }
            }

            // Marked handled even when DataContext is not a Control, so the DragDelta stops
            // bubbling to ancestors.
            e.Handled = true;
        }
    }
}
