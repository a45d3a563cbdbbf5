/*
 * Helpers on ScrollChangedEventArgs that report whether a scroll viewer is within a given distance
 * of its bottom or its top.
 */
using System.Windows.Controls;

namespace WinClient.Helper.Extensions
{
    public static class EventExtensions
    {
        public static bool IsThumbAtBottom(this ScrollChangedEventArgs e, int bottomDistance = 150)
        {
            // Content that cannot scroll never counts as at the bottom. OriginalSource must be a
            // ScrollViewer for this cast.
            if (e.VerticalOffset == 0 && ((ScrollViewer)e.OriginalSource).ScrollableHeight == 0)
            {
                return false;
            }

            // Only a downward scroll can report the bottom.
            if (e.VerticalChange <= 0)
            {
                return false;
            } 
            
            double totalHeight = e.ExtentHeight;
            double currentBottomViewPos = e.VerticalOffset + e.ViewportHeight;

            // With ExtentHeight 1000, VerticalOffset 700 and ViewportHeight 200, the gap is 1000 -
            // 900 = 100, which is under 150, so the result is true.
            return (int)totalHeight - currentBottomViewPos < bottomDistance;
        }
        
        public static bool IsThumbAtTop(this ScrollChangedEventArgs e, int topDistance = 150)
        {
            // Unlike the bottom check, this ignores scroll direction and empty content.
            return e.VerticalOffset < topDistance;
        }
    }
}
