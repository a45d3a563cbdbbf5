/*
 * Routes page switches through a static MainWindow reference that must be set before any Switch
 * call, optionally passing a state object.
 */
using System;
using System.Windows.Controls;

namespace WinClient
{
    public static class Switcher
    {
        public static MainWindow mainWindow;

        public static void Switch(UserControl newPage)
        {
            mainWindow.Navigate(newPage);
        }
        public static void Switch(UserControl newPage, Object state)
        {
            mainWindow.Navigate(newPage, state);
        }
    }
}
