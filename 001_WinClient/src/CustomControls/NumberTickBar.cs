/*
 * Draws a numeric label under each tick. Labels run from 0 up to Maximum minus Minimum, stepping
 * by TickFrequency, and are spaced evenly across ActualWidth. The labels count from 0, not from
 * Minimum.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace WinClient.CustomControls
{
    internal class NumberTickBar : TickBar
    {
        protected override void OnRender(DrawingContext dc)
        {
            double start = 0.0;
            double range = Maximum - Minimum;
            double logicalTickSize = ReservedSpace;

            FormattedText formattedText;
            // TickFrequency must be positive, or i never grows past range and the loop does not
            // end.
            for (double i = 0.0; i <= range; i += TickFrequency)
            {
                formattedText = new FormattedText(
                        i.ToString(),
                        System.Globalization.CultureInfo.CurrentCulture,
                        System.Windows.FlowDirection.LeftToRight,

                        new Typeface("Segoe UI"),
                        8,
                        Brushes.Black, 
                        VisualTreeHelper.GetDpi(this).PixelsPerDip);

                // The first offset is always zero, so the first label is placed
                // at x 0.
                if (i == 0.0)
                {
                    start = 0;
                }
                else
                {
                    // Each step adds an equal share of the width. With ActualWidth 200, range 10
                    // and TickFrequency 2, the step is 200 / 5 = 40, so labels sit at 0, 40, 80
                    // and so on up to 200.
                    start += ActualWidth / (range / TickFrequency);
                }

                // All labels share a fixed y offset of 10 below the bar's top.
                dc.DrawText(formattedText, new System.Windows.Point(start, 10));
            }
        }
    }
}
