/*
 * Exposes a native cdecl function from CppUtilities.dll that takes a process name as a UTF-16
 * string and returns an integer result.
 */
namespace WinClient.Tools
{
    public class ProcessUtilities
    {
        // internal use: PInvoke call to cpp utilities
        [System.Runtime.InteropServices.DllImport("CppUtilities.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int GetProcessIntegrityLevel([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string processName);
    }
}
