/*
 * Reads the Windows telephony location currently selected in the machine registry and caches it
 * for the process. GetLocationInfo takes a lock and returns the cached instance if one exists.
 * Otherwise it reads CurrentID, opens the matching Location subkey and builds an instance from its
 * values. Only a successful read is stored in the static cache; every failure returns null, so the
 * next call tries the registry again.
 */
using System;
using System.Reflection;
using Microsoft.Win32;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;
using QUAROZO.Utilities;

namespace QUAROZO.Domain.Models.Phone
{
    public class LocationInfo
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static LocationInfo s_Locationinfo = null;
        public LocationInfo()
        {
        }
        private static object _instanceLock = new object();
        public string Name { get; set; } = null;

        public string AreaCode { get; set; } = null;

        public int Country { get; set; } = 0;

        public string OutsideAccess { get; set; } = null;

        public string LongDistanceAccess { get; set; } = null;

        public string RegionCode { get; set; } = null;

        public static LocationInfo GetLocationInfo()
        {
            // The lock makes concurrent first calls read the registry one at a time, and later
            // callers see the cached instance.
            lock (_instanceLock)
            {
                if (s_Locationinfo != null)
                {
                    return s_Locationinfo;
                }

                try
                {
                    // A missing CurrentID becomes -1 and ends the lookup with null. A stored value
                    // that is not an int makes the cast throw, which lands in the catch below.
                    int locationID = (int)(RegistryUtils.GetRegistryValue(Registry.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Telephony\\Locations", "CurrentID") ?? -1);
                    if (locationID == -1)
                    {
                        return null;
                    }
                    // Example: CurrentID 3 opens the subkey ending in Locations\Location3.
                    var locationKeyString = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Telephony\\Locations\\Location" + Convert.ToString(locationID);
                    using (var locationKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(locationKeyString))
                    {
                        if (locationKey == null)
                        {
                            log.Error("unable to load location info: " + locationKeyString);
                            return null;
                        }

                        // RegionCode is derived from the same Country value via
                        // Utils.GetRegionCode. If any value here fails its cast, control jumps to
                        // the catch before s_Locationinfo is assigned, so nothing is cached.
                        s_Locationinfo = new LocationInfo
                        {
                            Name = (string)RegistryUtils.ReadValue(locationKey, "Name"),
                            AreaCode = (string)RegistryUtils.ReadValue(locationKey, "AreaCode"),
                            Country = (int)RegistryUtils.ReadValue(locationKey, "Country"),
                            LongDistanceAccess = (string)RegistryUtils.ReadValue(locationKey, "LongDistanceAccess"),
                            OutsideAccess = (string)RegistryUtils.ReadValue(locationKey, "OutsideAccess"),
                            RegionCode = Utils.GetRegionCode((int)RegistryUtils.ReadValue(locationKey, "Country")),
                        };
                    }

                    return s_Locationinfo;
                }
                catch (Exception e)
                {
                    // Errors are logged rather than rethrown, so callers must expect null from
                    // every failure path.
                    log.Error("unable to load location info", e);
                }
                return null;
            }
        }
    }
}
