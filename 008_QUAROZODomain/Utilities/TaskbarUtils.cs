using System.Runtime.InteropServices;

namespace QUAROZO.Utilities
{
    public static class TaskbarUtils
    {
        private const uint FLASHW_STOP = 0;
        private const uint FLASHW_ALL = 3;
        private const uint FLASHW_TIMERNOFG = 12;

        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll", EntryPoint = "FlashWindowEx")]
        private static extern bool NativeFlashWindowEx(ref FLASHWINFO pwfi);

        /// <summary>
        /// Flashes the window's caption and taskbar button until the window comes to the
        /// foreground, or stops the flashing.
        /// </summary>
        public static bool FlashWindowEx(IntPtr hwnd, bool flash)
        {
            var info = new FLASHWINFO
            {
                cbSize = (uint)Marshal.SizeOf<FLASHWINFO>(),
                hwnd = hwnd,
                dwFlags = flash ? FLASHW_ALL | FLASHW_TIMERNOFG : FLASHW_STOP,
                uCount = uint.MaxValue,
                dwTimeout = 0
            };
            return NativeFlashWindowEx(ref info);
        }
    }
}
