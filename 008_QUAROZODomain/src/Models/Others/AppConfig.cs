/*
 * Parses a key=value text file once into a fixed set of string settings. Load collects every
 * usable line into a dictionary and then copies eighteen known keys into a new instance. Other
 * keys are read but dropped, and the private setters keep the values unchanged after loading.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace QUAROZO.Domain.Models.Others
{
    /// <summary>
    /// The whitelabel configuration (ApplicationBaseX.CONFIG), read from the config.ini beside the
    /// exe: "key=value" lines, optional [sections], comments starting with ';' or '#'. A missing
    /// file or key leaves the value empty.
    /// </summary>
    public class AppConfig
    {
        public string Version { get; private set; }
        public string WhitelabelCompanyName { get; private set; }
        public string WhitelabelCompanyNameShort { get; private set; }
        public string WhitelabelProductName { get; private set; }
        public string WhitelabelProductNameSanitised { get; private set; }
        public string DefaultSkin { get; private set; }
        public string WebserviceUrl { get; private set; }
        public string TapiAppName { get; private set; }
        public string TapiAppId { get; private set; }
        public string LoginGreeting { get; private set; }
        public string DefaultRingtoneIntern { get; private set; }
        public string DefaultRingtoneExtern { get; private set; }
        public string DefaultRingtoneIM { get; private set; }
        public string ContactSourceOutlook { get; private set; }
        public string ContactSourceMicrosoftCloud { get; private set; }
        public string ContactSourceOdbc { get; private set; }
        public string ContactSourcePrivatePhonebook { get; private set; }
        public string ContactSourceGlobalPhonebook { get; private set; }

        public static AppConfig Load(string path)
        {
            // OrdinalIgnoreCase makes "version=2" and "Version=2" set the same entry, and Get
            // finds it under any casing.
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Without the file, the loop is skipped and every property comes out as an empty
            // string.
            if (File.Exists(path))
            {
                foreach (string rawLine in File.ReadAllLines(path))
                {
                    string line = rawLine.Trim();
                    int pos = line.IndexOf('=');
                    // Skips comment lines, section headers and lines where '=' is missing (pos -1)
                    // or comes first (pos 0, an empty key). Sections are not tracked, so equal
                    // keys in different sections collide.
                    if (line.StartsWith(";") || line.StartsWith("#") || line.StartsWith("[") || pos < 1)
                    {
                        continue;
                    }
                    // Only the first '=' splits the line, so "a = b=c" gives key "a" and value
                    // "b=c". A key that appears twice keeps its last value.
                    values[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
                }
            }

            // Get returns string.Empty, never null, for a key that is not in the file, so callers
            // can test with IsNullOrEmpty or a length check.
            string Get(string key) => values.TryGetValue(key, out string value) ? value : string.Empty;
            return new AppConfig
            {
                Version = Get("Version"),
                WhitelabelCompanyName = Get("WhitelabelCompanyName"),
                WhitelabelCompanyNameShort = Get("WhitelabelCompanyNameShort"),
                WhitelabelProductName = Get("WhitelabelProductName"),
                WhitelabelProductNameSanitised = Get("WhitelabelProductNameSanitised"),
                DefaultSkin = Get("DefaultSkin"),
                WebserviceUrl = Get("WebserviceUrl"),
                TapiAppName = Get("TapiAppName"),
                TapiAppId = Get("TapiAppId"),
                LoginGreeting = Get("LoginGreeting"),
                DefaultRingtoneIntern = Get("DefaultRingtoneIntern"),
                DefaultRingtoneExtern = Get("DefaultRingtoneExtern"),
                DefaultRingtoneIM = Get("DefaultRingtoneIM"),
                ContactSourceOutlook = Get("ContactSourceOutlook"),
                ContactSourceMicrosoftCloud = Get("ContactSourceMicrosoftCloud"),
                ContactSourceOdbc = Get("ContactSourceOdbc"),
                ContactSourcePrivatePhonebook = Get("ContactSourcePrivatePhonebook"),
                ContactSourceGlobalPhonebook = Get("ContactSourceGlobalPhonebook"),
            };
        }
    }
}
