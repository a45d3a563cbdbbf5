/*
 * Settings are kept under the current user's registry hive, below the base path from Defines, and
 * a fixed access token is handed to the Kiota client. TokenProvider returns whatever Token holds.
 * Utils reads and writes single named values and moves the ClientId and Username of PluginImpl to
 * and from a per-context subkey. Values are saved as string arrays and read back either as a plain
 * string or as lines joined with newlines. A context with no saved credentials falls back to the
 * base key. Registry errors are caught inside the helpers, which then return null, empty or
 * nothing.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MicrosoftCloudPhoneBookConnector
{
    /// <summary>
    /// Kiota asks this provider for a token before each request, and it returns Token as stored,
    /// whatever the URI, so Token has to be set first; if it is null, the request gets a null
    /// token.
    /// </summary>
    internal class TokenProvider : Microsoft.Kiota.Abstractions.Authentication.IAccessTokenProvider
    {
        public string Token { get ; set ; }

        public Microsoft.Kiota.Abstractions.Authentication.AllowedHostsValidator AllowedHostsValidator { get; } = new Microsoft.Kiota.Abstractions.Authentication.AllowedHostsValidator();

        public Task<string> GetAuthorizationTokenAsync(Uri uri, Dictionary<string, object> additionalAuthenticationContext = null, CancellationToken cancellationToken = default)
        {
           return Task.FromResult(Token);
        }
    }

    /// <summary>
    /// Helper class to access registry settings.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Returns the value of the given parameter context registry entry.
        /// </summary>
        public static object GetRegistryValue(string context, string valueName)
        {
            // Context is appended with no separator, unlike LoadValues and SaveValues, so a subkey
            // name has to carry its own leading backslash.
            string regPath = Defines.APP_REGISTRY_PATH + context;

            object value = null;

            try
            {
                using (RegistryKey regKeyAppRoot = Registry.CurrentUser.OpenSubKey(regPath))
                {
                    // Return null if context was not saved yet
                    if (regKeyAppRoot == null)
                    {
                        return null;
                    }

                    value = regKeyAppRoot.GetValue(valueName);
                }
            }
            catch (Exception)
            {
                // Any exception, such as denied access, gives the same null as a missing key, so
                // callers cannot tell the two apart.
                return null;
            }

            return value;
        }

        /// <summary>
        /// Sets the given value to the given parameter context registry entry.
        /// </summary>
        public static void SetRegistryValue(string context, string valueName, object value)
        {
            string regPath = Defines.APP_REGISTRY_PATH + context;

            try
            {
                // CreateSubKey creates any missing part of the path and opens it writable, so null
                // is rare here.
                using (RegistryKey regKeyAppRoot = Registry.CurrentUser.CreateSubKey(regPath))
                {
                    // Return if context not found
                    if (regKeyAppRoot == null)
                    {
                        return;
                    }

                    // An exception from SetValue is caught by the empty catch below, so the caller
                    // gets no sign that the write did not happen.
                    regKeyAppRoot.SetValue(valueName, value);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the settings from a registry entry.
        /// </summary>
        public static void LoadValues(string context)
        {
            // Build and verify registry settings path
            string regPath = string.IsNullOrEmpty(context) ? Defines.APP_REGISTRY_PATH : Defines.APP_REGISTRY_PATH + @"\" + context;
            RegistryKey regKeyAppRoot;
            try
            {
                // CreateSubKey is used even for reading, so loading a new context leaves an empty
                // subkey behind.
                regKeyAppRoot = Registry.CurrentUser.CreateSubKey(regPath);
            }
            catch (Exception)
            {
                return;
            }

            // Read settings
            PluginImpl.ClientId = LoadValue(regKeyAppRoot, Defines.REGISTRY_KEY_CLIENT_ID);
            PluginImpl.Username = LoadValue(regKeyAppRoot, Defines.REGISTRY_KEY_USERNAME);


            // Load defaults if not backup settings were found
            if (!string.IsNullOrEmpty(context) && string.IsNullOrEmpty(PluginImpl.ClientId) && string.IsNullOrEmpty(PluginImpl.Username))
            {
                // This fallback recurses at most once, because a null context cannot meet the
                // condition again; the base key's values then replace the empty ones.
                LoadValues(null);
            }


        }

        /// <summary>
        /// Two reads are made because SaveValue stores a string array. Casting that array to string
        /// throws and leaves value empty, so the second read casts it to string[] and joins the
        /// lines. A missing value gives null on both reads, so the result is the empty string.
        /// </summary>
        private static string LoadValue(RegistryKey regKeyAppRoot, string key)
        {
            string value = string.Empty;

            bool success1 = true;
            bool success2 = true;
            // Suppress FileNotFoundException because we assume that this exception was thrown because the registry entry is not completely saved yet
#pragma warning disable CA1031 // Do not catch general exception types
            try
            {
                value = (string)(regKeyAppRoot.GetValue(key) ?? string.Empty);
            }
            catch (Exception ex)
            {
                success1 = false;
                _ = ex.Message;
            }
#pragma warning restore CA1031 // Do not catch general exception types

            // Try to read the value as multiline
            if (value == string.Empty)
            {
                try
                {
                    // A stored empty string also reaches this read. The cast to string[] then
                    // throws, the exception is caught, and the result stays empty.
                    string[] lines = (string[])regKeyAppRoot.GetValue(key);
                    if (lines != null)
                    {
                        foreach (string line in lines)
                        {
                            // A newline goes in only once value is non-empty. So {"a","b"} becomes
                            // "a" + NewLine + "b", but {"","x"} becomes just "x".
                            if (value != string.Empty)
                            {
                                value += Environment.NewLine;
                            }
                            value += line;
                        }
                    }
                }
                catch (Exception ex)
                {
                    success2 = false;
                    _ = ex.Message;
                }
            }
            return value;
        }

        /// <summary>
        /// Saves the settings to a registry entry.
        /// </summary>
        public static void SaveValues(string context)
        {
            // Build and verify registry settings path
            string regPath = string.IsNullOrEmpty(context) ? Defines.APP_REGISTRY_PATH : Defines.APP_REGISTRY_PATH + @"\" + context;
            RegistryKey regKeyAppRoot;
            try
            {
                regKeyAppRoot = Registry.CurrentUser.CreateSubKey(regPath);
            }
            catch (Exception)
            {
                return;
            }

            // Read and save settings
            SaveValue(regKeyAppRoot, Defines.REGISTRY_KEY_CLIENT_ID, PluginImpl.ClientId);
            SaveValue(regKeyAppRoot, Defines.REGISTRY_KEY_USERNAME, PluginImpl.Username);
        }

        private static void SaveValue(RegistryKey regKeyAppRoot, string key, string value)
        {
            string[] lines;
            if (!string.IsNullOrEmpty(value))
            {
                // "a" + NewLine + "b" splits to {"a","b"}. With StringSplitOptions.None, empty
                // lines are kept, so blank lines survive the round trip.
                lines = value.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            }
            else
            {
                // A null or empty value is stored as a single empty line, which LoadValue reads
                // back as the empty string.
                lines = new string[] { "" };
            }

#pragma warning disable CA1031 // Do not catch general exception types
            try
            {
                regKeyAppRoot.SetValue(key, lines);
            }
            catch (Exception)
            {
            }
#pragma warning restore CA1031 // Do not catch general exception types
        }

        /// <summary>
        /// Deletes the settings registry entry of the given context.
        /// </summary>
        public static void DeleteValues(string context)
        {
            // Without a context nothing is deleted, so the base settings key itself is never
            // removed here.
            if (string.IsNullOrEmpty(context))
            {
                return;
            }
            // Build and verify registry settings path
            string regPath = Defines.APP_REGISTRY_PATH;
            try
            {
                // Passing true opens the key writable, which DeleteSubKeyTree needs; deleting a
                // subkey that does not exist throws, and the empty catch absorbs it.
                using (RegistryKey regKeyAppRoot = Registry.CurrentUser.OpenSubKey(regPath, true))
                {
                    if (regKeyAppRoot != null)
                    {
                        regKeyAppRoot.DeleteSubKeyTree(context);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads legacy client settings from registry.
        /// </summary>
        public static string GetLegacyClientSetting(string key)
        {
            // This path is fixed and does not use Defines. Only string values are read: a missing
            // key or value gives empty, and a non-string value throws on the cast and also gives
            // empty.
            string regPath = "Software\\Quarolin\\TeamSIP 2go";
            string value = string.Empty;

            try
            {
                using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(regPath))
                {
                    if (registryKey != null)
                    {
                        value = (string)(registryKey.GetValue(key) ?? string.Empty);
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return value;
        }
    }
}
