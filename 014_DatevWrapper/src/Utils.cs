/*
 * Shared helpers for logging and phone numbers. Log appends time-stamped lines to
 * LocalAppData\<company>\<product>\DatevWrapper.log when enabled. GetRegionCode maps a country
 * calling code to a libphonenumber region. SanitizePhonenumber strips formatting characters.
 * FormatPhonenumberE164 combines sanitizing, an optional area-code prefix from LocationInfo and
 * libphonenumber parsing to produce E.164 numbers. GetFreeTcpPort asks the OS for an unused
 * loopback port.
 */
using Datev.Sdd.Data.ClientPlugIn;
using PhoneNumbers;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;


namespace DatevWrapper
{
    public static class Utils
    {
        /// <summary>
        /// Empty until the first logged line, which builds and caches the path.
        /// </summary>
        private static string _logFilePath = "";
        /// <summary>
        /// Set by Program before the first Log call; the name fields are read only when the path is
        /// first built.
        /// </summary>
        public static bool _enableLog = false;
        public static string _companyNameShort = "";
        public static string _productNameSanitized = "";

        //==========================================================================
        public static void Log(string strLogText)
        {
            if (!_enableLog)
            {
                return;
            }
            try
            {
                StreamWriter log;

                if (_logFilePath == "")
                {
                    string localAppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                    // No LocalAppData folder means nothing is logged and the path stays unset.
                    if (String.IsNullOrWhiteSpace(localAppData)) { return; }

                    // Example: company "C" and product "P" give
                    // "<LocalAppData>\C\P\DatevWrapper.log". The folder is not created, so if it
                    // is missing, opening the file throws and the line is dropped.
                    _logFilePath = localAppData + @"\" + _companyNameShort + @"\" + _productNameSanitized + @"\DatevWrapper.log";
                }

                // File.AppendText also creates a missing file, so both branches end up appending.
                if (!File.Exists(_logFilePath))
                {
                    log = new StreamWriter(_logFilePath);
                }
                else
                {
                    log = File.AppendText(_logFilePath);
                }

                // Example line: "01/31/2024 13:05:09.250", a tab, then the text.
                string text = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff") + "\t" + strLogText;

                log.WriteLine(text);
                // The file is opened and closed for each line; any failure is swallowed by the
                // empty catch.
                log.Close();
            }
            catch
            {
            }
        }


        /// <summary>
        /// libphonenumber returns "ZZ" for unknown calling codes, which becomes an empty string;
        /// e.g. 49 gives "DE" and 0 gives "".
        /// </summary>
        public static string GetRegionCode(int countryCode)
        {
            string regionCode = PhoneNumberUtil.GetInstance().GetRegionCodeForCountryCode(countryCode);
            if (regionCode != "ZZ")
            {
                return regionCode;
            }

            return string.Empty;
        }
        /// <summary>
        /// Example: "T (0711) 12-34" loses its leading "T", brackets, hyphen and spaces and becomes
        /// "07111234". Other characters such as "/" or "." remain.
        /// </summary>
        public static string SanitizePhonenumber(string number)
        {
            if (number == null)
                return null;

            number = number.Trim();
            if (number.Length > 0 && number.Substring(0, 1) == "T") // Special field indicator from Datev!
                number = number.Substring(1, number.Length - 1);

            string sanitizedString = number.Replace("-", "").Replace("-", "").Replace("\"", "").Replace("[", "").Replace("]", "").Replace("(", "").Replace(")", "").Replace(" ", "");
            return sanitizedString;
        }

        //==========================================================================
        public static string FormatPhonenumberE164(string number, int maxInternLength, bool autoAddAreaCode = false)
        {
            // Null, empty or whitespace input is returned unchanged.
            if (String.IsNullOrWhiteSpace(number))
            {
                return number;
            }

            // May be null when the Telephony location cannot be read; the code below falls back in
            // that case.
            LocationInfo locationInfo = LocationInfo.GetLocationInfo();

            try
            {
                number = SanitizePhonenumber(number);

                // Numbers of up to maxInternLength characters, e.g. "1234" with 4, or starting
                // with "*" are returned sanitized but unformatted.
                if (number.Length <= maxInternLength || number.Substring(0, 1) == "*")
                {
                    return number;
                }

                // Any Latin letter marks the value as a name rather than a number.
                if (Regex.IsMatch(number, "[a-zA-Z]"))
                {
                    return number; // Do not format internal numbers like "CTI_Number" 
                }

                string areaCode = locationInfo?.AreaCode ?? "";
                // Removes NUL characters that may be stored in the registry string.
                areaCode = areaCode.Replace("\0", "");

                // The area code is prefixed only when autoAddAreaCode is set, the area code is
                // present and the number does not start with "+" or "0". Example: "711" and
                // "123456" give "711123456". The call in AdressatenVerwaltung leaves
                // autoAddAreaCode false.
                if (!string.IsNullOrWhiteSpace(areaCode) & autoAddAreaCode && number.Substring(0, 1) != "+" && number.Substring(0, 1) != "0")
                {
                    number = areaCode + number; // is a E964 extension. we just need to prepend the local area code
                }

                PhoneNumberUtil phoneNumberUtil = PhoneNumberUtil.GetInstance();
                // The region defaults to "DE" only when there is no location. An empty RegionCode
                // is passed as is, and then only numbers starting with "+" parse.
                PhoneNumber phoneNumber = phoneNumberUtil.Parse(number, locationInfo?.RegionCode ?? "DE");
                // Example: "0711123456" with region DE formats as "+49711123456".
                return phoneNumberUtil.Format(phoneNumber, PhoneNumberFormat.E164);
            }
            catch (Exception)
            {
                // On a parse failure, the sanitized number is returned instead of the original
                // input.
                return number;
            }
        }

        //==========================================================================
        public static int GetFreeTcpPort()
        {
            // Port 0 lets the OS pick a free port. The listener is stopped at once, so the port is
            // only known to be free at that moment.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
