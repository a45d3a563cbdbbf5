/*
 * Forces a focus loss by moving keyboard focus to the main window's collector element.
 */
namespace WinClient.Tools
{
    public static class FocusHelper
    {
        public static void TriggerFocusLost()
        {
            WinClient.Switcher.mainWindow.focusCollector.Focus();
        }
    }
}
