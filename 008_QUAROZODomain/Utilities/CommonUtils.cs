using System.Diagnostics;

namespace QUAROZO.Utilities
{
    public static class CommonUtils
    {
        /// <summary>
        /// Opens a URL (http:, mailto:, ...) with the program Windows has registered for it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
        }
    }
}
