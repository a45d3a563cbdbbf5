/*
 * Plain data describing devices that hold an identity key, each with an id, a name and optional
 * creation, last-encryption and last-decryption times. DeviceInfos groups the local device with a
 * list of other devices.
 */
using System;
using System.Collections.Generic;

namespace QUAROZO.Domain.Models.Xmpp
{
    public class DeviceInfo
    {
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string IdentityKey { get; set; }
        public DateTime? CreationTime { get; set; }
        public DateTime? LastDecryptionTime { get; set; }
        public DateTime? LastEncryptionTime { get; set; }
    }

    public class DeviceInfos
    {
        public DeviceInfo Local { get; set; }
        public List<DeviceInfo> Others { get; set; }


    }
}
