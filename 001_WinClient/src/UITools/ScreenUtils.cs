/*
 * Checks whether a rectangle lies completely inside at least one screen's bounds, so a window
 * spanning two monitors returns false.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

using Forms = System.Windows.Forms;

namespace WinClient.UITools
{
    public class ScreenUtils
    {
        public static bool FitsOnScreen(double left, double top, double width, double height)
        {
            foreach (Forms.Screen screen in Forms.Screen.AllScreens)
            {
                Rectangle r = screen.Bounds;

                double right = left + width;
                double bottom = top + height;

                // Edges count as inside, and Min/Max keep the test valid whatever the edge order.
                // Example: on a screen from 0 to 1920, left 1800 with width 200 gives right 2000,
                // which falls outside.
                if ((left >= Math.Min(r.Left, r.Right)) && (left <= Math.Max(r.Left, r.Right)))
                    if ((top >= Math.Min(r.Top, r.Bottom)) && (top <= Math.Max(r.Top, r.Bottom)))
                        if ((right >= Math.Min(r.Left, r.Right)) && (right <= Math.Max(r.Left, r.Right)))
                            if ((bottom >= Math.Min(r.Top, r.Bottom)) && (bottom <= Math.Max(r.Top, r.Bottom)))
                                return true;
            }
            return false;
        }
    }
}
