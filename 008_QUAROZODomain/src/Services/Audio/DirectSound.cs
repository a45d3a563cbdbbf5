/*
 * Lists DirectSound playback and capture devices through the native dsound.dll enumeration
 * functions. Each property getter resets a shared static list and starts the native enumeration.
 * The enumeration calls EnumCallback once per device, and EnumCallback converts the native GUID
 * and ANSI strings into a DirectSoundDeviceInfo appended to that list. The getter then returns the
 * filled list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace QUAROZO.Domain.Services.Audio
{
    public class DirectSound
    {
        public class DirectSoundDeviceInfo
        {
            public Guid Guid { get; set; }
            public string Description { get; set; }
            public string ModuleName { get; set; }
        }

        [DllImport("dsound.dll", EntryPoint = "DirectSoundEnumerateA", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern void DirectSoundEnumerate(DSEnumCallback lpDSEnumCallback, IntPtr lpContext);

        [DllImport("dsound.dll", EntryPoint = "DirectSoundCaptureEnumerateA", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern void DirectSoundCaptureEnumerate(DSEnumCallback lpDSEnumCallback, IntPtr lpContext);

        private delegate bool DSEnumCallback(IntPtr lpGuid, IntPtr lpcstrDescription, IntPtr lpcstrModule, IntPtr lpContext);

        private static List<DirectSoundDeviceInfo> _devices;

        /// <summary>
        /// Returning true tells the native enumerator to continue with the next device.
        /// </summary>
        private static bool EnumCallback(IntPtr lpGuid, IntPtr lpcstrDescription, IntPtr lpcstrModule, IntPtr lpContext)
        {
            var device = new DirectSoundDeviceInfo();
            // A null GUID pointer is recorded as Guid.Empty rather than read.
            if (lpGuid == IntPtr.Zero)
            {
                device.Guid = Guid.Empty;
            }
            else
            {
                byte[] guidBytes = new byte[16];
                // Copies the 16 raw bytes of the native GUID and builds the managed Guid from
                // them.
                Marshal.Copy(lpGuid, guidBytes, 0, 16);
                device.Guid = new Guid(guidBytes);
            }

            device.Description = Marshal.PtrToStringAnsi(lpcstrDescription);

            // ModuleName stays null when no module string is supplied.
            if (lpcstrModule != IntPtr.Zero)
            {
                device.ModuleName = Marshal.PtrToStringAnsi(lpcstrModule);
            }

            _devices.Add(device);
            return true;
        }

        public static IEnumerable<DirectSoundDeviceInfo> PlaybackDevices
        {
            get
            {
                // Every getter call replaces the shared list before enumerating, so each result
                // holds only that call's devices. The callback appends to whichever list is
                // current.
                _devices = new List<DirectSoundDeviceInfo>();
                DirectSoundEnumerate(EnumCallback, IntPtr.Zero);
                return _devices;
            }
        }

        public static IEnumerable<DirectSoundDeviceInfo> CaptureDevices
        {
            get
            {
                _devices = new List<DirectSoundDeviceInfo>();
                DirectSoundCaptureEnumerate(EnumCallback, IntPtr.Zero);
                return _devices;
            }
        }
    }
}
