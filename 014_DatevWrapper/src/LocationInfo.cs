/*
 * Reads the current Windows Telephony location from HKLM once and caches it in a static field for
 * the process. GetLocationInfo follows CurrentID to the matching Location key. It reads name, area
 * code, country and access prefixes, and derives a phone region code from the country. It returns
 * null when CurrentID or the location key is missing or any read fails. Failures are not cached,
 * so the next call tries again. FormatPhonenumberE164 uses the area code and region code.
 */
using Datev.Sdd.Data.ClientPlugIn;
using Microsoft.Win32;
using PhoneNumbers;
using System;


namespace DatevWrapper
{
    public class LocationInfo
    {
        public string   Name                { get; set; }
        public string   AreaCode            { get; set; }
        public int      Country             { get; set; }
        public string   OutsideAccess       { get; set; }
        public string   LongDistanceAccess  { get; set; }
        public string   RegionCode          { get; set; }


        private static LocationInfo s_Locationinfo = null;
        /// <summary>
        /// Serializes first-time loading so concurrent callers cannot build two instances.
        /// </summary>
        private static Object _instanceLock = new Object();


        //========================================================================================================
        public static LocationInfo GetLocationInfo()
        {
            lock (_instanceLock)
            {
                // Once loaded, the cached value is returned for good; later registry changes are
                // not seen.
                if (s_Locationinfo != null)
                {
                    return s_Locationinfo;
                }

                try
                {
                    // A missing CurrentID or registry error gives -1. A value that is not a DWORD
                    // makes the cast throw, which the catch below handles.
                    int locationId = (int)(RegistryUtils.GetRegistryValue(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Locations", "CurrentID") ?? -1);
                    if (locationId == -1)
                    {
                        return null;
                    }
                    // Example: CurrentID 2 gives the key "...\Telephony\Locations\Location2".
                    string LocationPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Locations\Location" + System.Convert.ToString(locationId);

                    using (RegistryKey regKeyAppRoot = Registry.LocalMachine.OpenSubKey(LocationPath))
                    {
                        if (regKeyAppRoot == null)
                        {
                            return null;
                        }
                        // The field is assigned only after every value is read, so a partial
                        // object is never cached. A missing Country makes the int unboxing throw,
                        // and nothing is stored. Country 49 yields RegionCode "DE".
                        s_Locationinfo = new LocationInfo
                        {
                            Name                = (string)RegistryUtils.ReadValue(regKeyAppRoot, "Name"),
                            AreaCode            = (string)RegistryUtils.ReadValue(regKeyAppRoot, "AreaCode"),
                            Country             = (int)RegistryUtils.ReadValue(regKeyAppRoot, "Country"),
                            LongDistanceAccess  = (string)RegistryUtils.ReadValue(regKeyAppRoot, "LongDistanceAccess"),
                            OutsideAccess       = (string)RegistryUtils.ReadValue(regKeyAppRoot, "OutsideAccess"),
                            RegionCode = Utils.GetRegionCode((int)RegistryUtils.ReadValue(regKeyAppRoot, "Country"))
                        };

                        return s_Locationinfo;
                    }
                }
                catch (Exception ex)
                {
                    // Logged, then control falls through to return null.
                    Utils.Log("unable to load location info: " + ex.Message);
                }

                return null;
            }
        }


    }


}
