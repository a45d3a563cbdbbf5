using System.Windows.Threading;
using WinClient.View;

namespace WinClient.Tools
{
    /// <summary>
    /// Shows the splash window on its own STA thread, so it stays responsive while the start-up
    /// blocks the main thread. Calls before Create or after CloseSplash do nothing.
    /// </summary>
    public static class Splasher
    {
        private static SplashWindow s_splash;

        /// <summary>
        /// Creates the window from the picture on a new thread and sets the handle once it exists.
        /// </summary>
        public static void Create(string filepath, EventWaitHandle createdHandle)
        {
            var thread = new Thread(() =>
            {
                s_splash = new SplashWindow(filepath);
                createdHandle.Set();
                Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        public static void ShowSplash()
        {
            s_splash?.DisplayWindow();
        }

        public static void SetStartupInfo(string info)
        {
            s_splash?.SetStartupInfo(info);
        }

        public static void BringToFront()
        {
            s_splash?.BringToFront();
        }

        public static void CloseSplash()
        {
            var splash = s_splash;
            s_splash = null;
            if (splash != null)
            {
                splash.HideWindow();
                splash.Dispatcher.InvokeShutdown();
            }
        }
    }
}
