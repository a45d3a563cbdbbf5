using System;
using System.Runtime.InteropServices;

namespace QUAROZO.Utilities
{
    /// <summary>
    /// The running object table: registers COM objects under a class id so that other processes
    /// find them (oleaut32). The calls return the HRESULT (0 = S_OK).
    /// </summary>
    public static class ROT
    {
        [DllImport("oleaut32.dll")]
        public static extern uint RegisterActiveObject([MarshalAs(UnmanagedType.IUnknown)] object punk, ref Guid rclsid, uint dwFlags, ref uint pdwRegister);

        [DllImport("oleaut32.dll")]
        public static extern uint RevokeActiveObject(uint dwRegister, IntPtr pvReserved);

        /// <summary>
        /// ppunk stays null when no object is registered under the class id.
        /// </summary>
        [DllImport("oleaut32.dll")]
        public static extern uint GetActiveObject(ref Guid rclsid, ref uint pvReserved, [MarshalAs(UnmanagedType.IUnknown)] ref object ppunk);
    }
}
