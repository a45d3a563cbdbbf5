/*
 * Helpers that query Windows Core Audio through NAudio. GetAudioDeviceList enumerates the active
 * render or capture endpoints into AudioDevice entries. GetUSBVendorAndProductId follows an
 * endpoint to the device on its first topology connector and extracts USB vendor and product ids
 * from that device's instance id.
 */
using NAudio.CoreAudioApi;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using QUAROZO.Domain.Models.Audio;
using QUAROZO.Domain.Services.Logging;

namespace QUAROZO.Domain.Services.Audio
{
    public static class AudioUtils
    {
        public enum DeviceFlow
        {
            Render = 1,
            Capture = 2
        }

        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static List<AudioDevice> GetAudioDeviceList(DeviceFlow flow)
        {
            List<AudioDevice> list = new List<AudioDevice>();
            using (var enumerator = new MMDeviceEnumerator())
            {
                // The local enum maps onto NAudio's DataFlow, and only endpoints in the Active
                // state are listed.
                foreach (MMDevice d in enumerator.EnumerateAudioEndPoints(flow == DeviceFlow.Render ? DataFlow.Render : DataFlow.Capture, DeviceState.Active))
                {
                    AudioDevice dev = new AudioDevice();
                    dev.FriendlyName = d.FriendlyName;
                    dev.DeviceFriendlyName = d.DeviceFriendlyName;
                    dev.DeviceId = d.ID;
                    // WmmeIndex is set to -1 for every entry, because this enumeration does not
                    // supply it.
                    dev.WmmeIndex = -1;
                    list.Add(dev);
                }
            }

            return list;
        }

        public static void GetUSBVendorAndProductId(string deviceId, out string vendorId, out string productId)
        {
            vendorId = string.Empty;
            productId = string.Empty;
            // Any exception is swallowed, and an instance id that does not match the pattern also
            // leaves both outputs as empty strings.
            try
            {
                using (MMDeviceEnumerator enumerator = new MMDeviceEnumerator())
                {
                    using (MMDevice sourceDevice = enumerator.GetDevice(deviceId))
                    {
                        // Takes connector 0 of the endpoint's topology and resolves the device on
                        // its other side.
                        string targetDeviceId = sourceDevice.DeviceTopology.GetConnector(0).ConnectedToDeviceId;
                        using (MMDevice targetDevice = enumerator.GetDevice(targetDeviceId))
                        {
                            string fullId = targetDevice.InstanceId;
                            // Example: "USB\VID_1234&PID_ABCD&MI_00" gives VendorId "1234" and
                            // ProductId "ABCD"; the lazy ProductId stops at the next "&".
                            // ExplicitCapture keeps only the named groups.
                            string pattern = @"USB\\VID_(?<VendorId>.+)&PID_(?<ProductId>.+?)&.*";
                            Match match = Regex.Match(fullId, pattern, RegexOptions.ExplicitCapture);
                            if (match.Success)
                            {
                                vendorId = match.Groups["VendorId"].Value;
                                productId = match.Groups["ProductId"].Value;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }
    }
}
