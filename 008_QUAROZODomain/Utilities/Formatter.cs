using System;
using System.Linq;
using Microsoft.Win32;
using PhoneNumbers;
using QUAROZO.Utilities;

namespace QUAROZO.Domain.Utilities
{
    /// <summary>
    /// Display names and phone numbers. Numbers are read in the region of the Windows dialing
    /// location (Germany when none is set), taken once per process.
    /// </summary>
    public static class Formatter
    {
        private const string LocationsPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Locations";

        private static readonly Lazy<(string RegionCode, string AreaCode)> Location = new Lazy<(string, string)>(ReadLocation);

        /// <summary>
        /// "First Last"; a missing part is left out.
        /// </summary>
        public static string FormatFirstLastNameWithSpace(string firstname, string lastname)
        {
            return string.Join(" ", new[] { firstname, lastname }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
        }

        /// <summary>
        /// "Last, First"; a missing part is left out together with the comma.
        /// </summary>
        public static string FormatFirstLastNameWithComma(string firstname, string lastname)
        {
            return string.Join(", ", new[] { lastname, firstname }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
        }

        /// <summary>
        /// Keeps only '+', '*' and digits: "+49 (30) 123" becomes "+4930123".
        /// </summary>
        public static string SanitizePhonenumber(string number)
        {
            return new string((number ?? string.Empty).Where(c => c == '+' || c == '*' || (c >= '0' && c <= '9')).ToArray());
        }

        /// <summary>
        /// The E.164 form ("030 1234567" gives "+49301234567" in Germany). Internal numbers (not
        /// longer than maxInternLength, or starting with '*') and numbers that cannot be read stay
        /// sanitized only. With useLocationInfo (dialing), a number without national or
        /// international prefix is taken as local and gets the area code of the dialing location.
        /// </summary>
        public static string FormatPhonenumberE164(string number, int maxInternLength, bool useLocationInfo = false)
        {
            string sanitized = SanitizePhonenumber(number);
            if (sanitized.Length <= maxInternLength || sanitized.StartsWith("*"))
            {
                return sanitized;
            }

            var util = PhoneNumberUtil.GetInstance();
            string region = Location.Value.RegionCode;
            string candidate = sanitized;
            if (useLocationInfo && !string.IsNullOrEmpty(Location.Value.AreaCode) && !sanitized.StartsWith("+"))
            {
                string nationalPrefix = util.GetNddPrefixForRegion(region, true) ?? string.Empty;
                if (nationalPrefix.Length > 0 && !sanitized.StartsWith(nationalPrefix))
                {
                    candidate = nationalPrefix + Location.Value.AreaCode + sanitized;
                }
            }

            try
            {
                return util.Format(util.Parse(candidate, region), PhoneNumberFormat.E164);
            }
            catch (NumberParseException)
            {
                return sanitized;
            }
        }

        private static (string, string) ReadLocation()
        {
            string region = "DE";
            string areaCode = string.Empty;
            if (RegistryUtils.GetRegistryValue(Registry.LocalMachine, LocationsPath, "CurrentID") is int id)
            {
                string path = LocationsPath + @"\Location" + id;
                if (RegistryUtils.GetRegistryValue(Registry.LocalMachine, path, "Country") is int country)
                {
                    string code = PhoneNumberUtil.GetInstance().GetRegionCodeForCountryCode(country);
                    region = code != "ZZ" ? code : region;
                }
                areaCode = SanitizePhonenumber(Convert.ToString(RegistryUtils.GetRegistryValue(Registry.LocalMachine, path, "AreaCode")));
            }
            return (region, areaCode);
        }
    }
}
