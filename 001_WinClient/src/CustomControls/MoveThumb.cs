using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WinClient.CustomControls
{
    /// <summary>
    /// Moves the designed UI/Control by movement of mouse, 
    /// whilst user clicking on the Control (this feature can be used for implement Drag and Drop feature in the Canvas)
    /// </summary>
    public class MoveThumb : Thumb
    {
        public MoveThumb()
        {
            DragDelta += new DragDeltaEventHandler(MoveThumb_DragDelta);
        }

        /// <summary>
        /// Gets invoked whenever a user drags the thumb
        /// Based on that user interaction, the element(UI/Control) will have its location/position changed using Canvas properties(Top, Left)
        /// </summary>
        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The thumb moves the control in its DataContext, which must be a Control placed on a
            // Canvas.
            if (DataContext is Control designerItem)
            {
                // Unset Canvas.Left or Top is NaN, so the item stays NaN and does not move.
                double left = Canvas.GetLeft(designerItem);
                double top = Canvas.GetTop(designerItem);

                Canvas.SetLeft(designerItem, left + e.HorizontalChange);
                Canvas.SetTop(designerItem, top + e.VerticalChange);
            }
        }
    }
}
