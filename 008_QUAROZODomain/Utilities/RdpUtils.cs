using System.Runtime.InteropServices;

namespace QUAROZO.Utilities
{
    public static class RdpUtils
    {
        private const int SM_REMOTESESSION = 0x1000;
        private const ushort VER_SUITE_TERMINAL = 0x0010;
        private const ushort VER_SUITE_SINGLEUSERTS = 0x0100;

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int nIndex);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OSVERSIONINFOEXW
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        [DllImport("ntdll.dll")]
        private static extern int RtlGetVersion(ref OSVERSIONINFOEXW versionInfo);

        /// <summary>
        /// False in a remote desktop session (RDP, ICA), true at the machine itself.
        /// </summary>
        public static bool IsRunningLocally()
        {
            return GetSystemMetrics(SM_REMOTESESSION) == 0;
        }

        /// <summary>
        /// True on a Remote Desktop Session Host (terminal services in application server mode),
        /// where many users share the machine.
        /// </summary>
        public static bool IsRunningOnTerminalServer()
        {
            var info = new OSVERSIONINFOEXW { dwOSVersionInfoSize = Marshal.SizeOf<OSVERSIONINFOEXW>() };
            if (RtlGetVersion(ref info) != 0)
            {
                return false;
            }
            return (info.wSuiteMask & VER_SUITE_TERMINAL) != 0 && (info.wSuiteMask & VER_SUITE_SINGLEUSERTS) == 0;
        }
    }
}
