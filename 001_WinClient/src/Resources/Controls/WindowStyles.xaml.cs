/*
 * Code-behind for the caption buttons of the shared window style: each click handler finds the
 * Window hosting the clicked element, then closes it, toggles between maximized and normal, or
 * minimizes it. A null event source is ignored, and any exception from the lookup or the window
 * call is swallowed, so a failed click does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace WinClient.Resources.Controls
{
    public partial class WindowStyles : ResourceDictionary
    {
        private void OnButtonCloseClicked(object sender, RoutedEventArgs e)
        {
            if (e.Source == null)
            {
                return;
            }
            try
            {
                // Window.GetWindow returns null when the element is not in a window, and a source
                // that is not a FrameworkElement fails the cast; either way the empty catch turns
                // the click into a no-op.
                CloseWindow(Window.GetWindow((FrameworkElement)e.Source));
            }
            catch
            {
            }
        }

        private void OnButtonRestoreClicked(object sender, RoutedEventArgs e)
        {
            if (e.Source == null)
            {
                return;
            }
            try
            {
                MaximizeRestore(Window.GetWindow((FrameworkElement)e.Source));
            }
            catch
            {
            }
        }

        private void OnButtonMinimizeClicked(object sender, RoutedEventArgs e)
        {
            if (e.Source == null)
            {
                return;
            }
            try
            {
                MinimizeWindow(Window.GetWindow((FrameworkElement)e.Source));
            }
            catch
            {
            }
        }

        private void CloseWindow(Window window)
        {
            window.Close();
        }

        private void MaximizeRestore(Window window)
        {
            // Only Maximized and Normal are toggled; a Minimized window is left unchanged.
            if (window.WindowState == WindowState.Maximized)
            {
                window.WindowState = WindowState.Normal;
            }
            else if (window.WindowState == WindowState.Normal)
            {
                window.WindowState = WindowState.Maximized;
            }
        }

        private void MinimizeWindow(Window window)
        {
            window.WindowState = WindowState.Minimized;
        }       
    }
}
