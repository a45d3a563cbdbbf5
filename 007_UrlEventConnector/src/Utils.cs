/*
 * Keeps PluginImpl's static settings in step with the registry under the current user's hive.
 * LoadValues and SaveValues map each static field to one named value in the key of a profile
 * chosen by the context. Strings are stored as they are and booleans as "True"/"False".
 * DeleteValues removes a profile's key, and GetLegacyClientSetting reads a single value from the
 * legacy client's key. When a key cannot be opened or created, each method returns quietly, so
 * callers keep their previous in-memory values.
 */
using System;
using Microsoft.Win32;

namespace UrlEventConnector
{
    internal class Utils
    {
        private static string GetPath(string context)
        {
            // An empty context selects the base path; otherwise the profile is a subkey under it.
            return string.IsNullOrEmpty(context) ? Defines.APP_REGISTRY_PATH : Defines.APP_REGISTRY_PATH + "\\" + context;
        }

        public static void LoadValues(string context)
        {
            RegistryKey registryKey;
            try
            {
                // CreateSubKey also creates a missing profile key, so a first load on a new
                // context sets the strings to empty, the flags to false and _openBrowser to true.
                registryKey = Registry.CurrentUser.CreateSubKey(GetPath(context));
            }
            catch (Exception)
            {
                // On failure the static fields keep whatever they held before.
                return;
            }
            if (registryKey == null)
            {
                return;
            }
            // The using disposes the key once all fields are read.
            using (registryKey)
            {
                PluginImpl._urlIncoming = ReadString(registryKey, Defines.REGISTRY_KEY_INCOMING);
                PluginImpl._urlOutgoing = ReadString(registryKey, Defines.REGISTRY_KEY_OUTGOING);
                PluginImpl._urlEstablished = ReadString(registryKey, Defines.REGISTRY_KEY_ESTABLISHED);
                PluginImpl._urlCleared = ReadString(registryKey, Defines.REGISTRY_KEY_CLEARED);
                PluginImpl._urlMissed = ReadString(registryKey, Defines.REGISTRY_KEY_MISSED);
                PluginImpl._minimumDuration = ReadString(registryKey, Defines.REGISTRY_KEY_MINIMUM_DURATION);
                PluginImpl._numberFormat = ReadString(registryKey, Defines.REGISTRY_KEY_NUMBER_FORMAT);
                // Missing (as after the migration of the legacy settings) means open in the browser.
                PluginImpl._openBrowser = registryKey.GetValue(Defines.REGISTRY_KEY_OPEN_BROWSER) == null || ReadBool(registryKey, Defines.REGISTRY_KEY_OPEN_BROWSER);
                PluginImpl._onlyExternIncoming = ReadBool(registryKey, Defines.REGISTRY_KEY_ONLY_EXTERN_INCOMING);
                PluginImpl._onlyExternOutgoing = ReadBool(registryKey, Defines.REGISTRY_KEY_ONLY_EXTERN_OUTGOING);
                PluginImpl._onlyExternEstablished = ReadBool(registryKey, Defines.REGISTRY_KEY_ONLY_EXTERN_ESTABLISHED);
                PluginImpl._onlyExternCleared = ReadBool(registryKey, Defines.REGISTRY_KEY_ONLY_EXTERN_CLEARED);
                PluginImpl._onlyExternMissed = ReadBool(registryKey, Defines.REGISTRY_KEY_ONLY_EXTERN_MISSED);
            }
        }

        public static void SaveValues(string context)
        {
            RegistryKey registryKey;
            try
            {
                // Same key as LoadValues, created if missing, so saving to a new context creates
                // its profile.
                registryKey = Registry.CurrentUser.CreateSubKey(GetPath(context));
            }
            catch (Exception)
            {
                return;
            }
            using (registryKey)
            {
                // Null fields are written as empty strings, so the next load reads them back as
                // empty.
                registryKey.SetValue(Defines.REGISTRY_KEY_INCOMING, PluginImpl._urlIncoming ?? string.Empty);
                registryKey.SetValue(Defines.REGISTRY_KEY_OUTGOING, PluginImpl._urlOutgoing ?? string.Empty);
                registryKey.SetValue(Defines.REGISTRY_KEY_ESTABLISHED, PluginImpl._urlEstablished ?? string.Empty);
                registryKey.SetValue(Defines.REGISTRY_KEY_CLEARED, PluginImpl._urlCleared ?? string.Empty);
                registryKey.SetValue(Defines.REGISTRY_KEY_MISSED, PluginImpl._urlMissed ?? string.Empty);
                registryKey.SetValue(Defines.REGISTRY_KEY_MINIMUM_DURATION, PluginImpl._minimumDuration ?? string.Empty);
                registryKey.SetValue(Defines.REGISTRY_KEY_NUMBER_FORMAT, PluginImpl._numberFormat ?? string.Empty);
                // Stored as strings, as the client's migration of the legacy settings writes them.
                registryKey.SetValue(Defines.REGISTRY_KEY_ONLY_EXTERN_INCOMING, PluginImpl._onlyExternIncoming.ToString());
                registryKey.SetValue(Defines.REGISTRY_KEY_ONLY_EXTERN_OUTGOING, PluginImpl._onlyExternOutgoing.ToString());
                registryKey.SetValue(Defines.REGISTRY_KEY_ONLY_EXTERN_ESTABLISHED, PluginImpl._onlyExternEstablished.ToString());
                registryKey.SetValue(Defines.REGISTRY_KEY_ONLY_EXTERN_CLEARED, PluginImpl._onlyExternCleared.ToString());
                registryKey.SetValue(Defines.REGISTRY_KEY_ONLY_EXTERN_MISSED, PluginImpl._onlyExternMissed.ToString());
                // _openBrowser is written on every save, so after a first save its absence no
                // longer stands for true.
                registryKey.SetValue(Defines.REGISTRY_KEY_OPEN_BROWSER, PluginImpl._openBrowser.ToString());
            }
        }

        public static void DeleteValues(string context)
        {
            // An empty context would delete the base key with every profile.
            if (string.IsNullOrEmpty(context))
            {
                return;
            }
            try
            {
                // The base key is opened writable because deleting a subkey needs write access to
                // its parent; a missing base key leaves registryKey null, and nothing is done.
                using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(Defines.APP_REGISTRY_PATH, true))
                {
                    // With false, a profile that was never saved is not an error; the whole
                    // subtree goes, nested keys included.
                    registryKey?.DeleteSubKeyTree(context, false);
                }
            }
            catch (Exception)
            {
            }
        }

        public static string GetLegacyClientSetting(string key)
        {
            try
            {
                // The path is built from the names SetWhitelabelInfo stores, so the result depends
                // on that call having come first.
                using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\" + Defines.WhitelabelCompanyNameShort + "\\" + Defines.WhitelabelProductName))
                {
                    // A missing key or value gives null, which Convert.ToString turns into an
                    // empty string.
                    return Convert.ToString(registryKey?.GetValue(key)) ?? string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string ReadString(RegistryKey registryKey, string name)
        {
            // A missing value (null) gives an empty string; other value kinds, such as a DWORD,
            // come back as their text.
            return Convert.ToString(registryKey.GetValue(name)) ?? string.Empty;
        }

        /// <summary>
        /// The migration copies the legacy client's flags unchanged ("1", as its connector flags); the
        /// dialog stores "True"/"False".
        /// </summary>
        private static bool ReadBool(RegistryKey registryKey, string name)
        {
            string value = ReadString(registryKey, name);
            // Examples: "1", "True" and "TRUE" read as true; "0", "False", "" and "yes" read as
            // false. A DWORD 1 also reads as true through its text "1".
            return value == "1" || string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }
    }
}
