using System;
using System.Collections.Generic;
using Microsoft.Win32;
using NLog;

namespace QUAROZO.Utilities
{
    /// <summary>
    /// Registry helpers; paths without a root key are under HKEY_CURRENT_USER. Readers return null
    /// (or an empty list) when a key or value is missing or reading fails.
    /// </summary>
    public static class RegistryUtils
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public static object ReadValue(RegistryKey regKeyAppRoot, string key)
        {
            try
            {
                return regKeyAppRoot?.GetValue(key);
            }
            catch (Exception ex)
            {
                log.Error(ex, "ReadValue " + key);
                return null;
            }
        }

        public static void WriteValue(RegistryKey regKeyAppRoot, string key, object value)
        {
            try
            {
                regKeyAppRoot?.SetValue(key, value);
            }
            catch (Exception ex)
            {
                log.Error(ex, "WriteValue " + key);
            }
        }

        /// <summary>
        /// Sets a value, creating the key when it is missing.
        /// </summary>
        public static void SetRegistryValue(string path, string key, object value)
        {
            try
            {
                using (RegistryKey regKeyAppRoot = Registry.CurrentUser.CreateSubKey(path))
                {
                    regKeyAppRoot?.SetValue(key, value);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "SetRegistryValue " + path + " " + key);
            }
        }

        public static object GetRegistryValue(RegistryKey registryKey, string path, string key)
        {
            try
            {
                using (RegistryKey regKeyAppRoot = registryKey.OpenSubKey(path))
                {
                    return regKeyAppRoot?.GetValue(key);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "GetRegistryValue " + path + " " + key);
                return null;
            }
        }

        /// <summary>
        /// The value as a string, or an empty string when it is missing.
        /// </summary>
        public static string GetRegistrySetting(string path, string key)
        {
            return Convert.ToString(GetRegistryValue(Registry.CurrentUser, path, key)) ?? string.Empty;
        }

        public static void DeleteRegistryValue(string path, string key)
        {
            try
            {
                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(path, true))
                {
                    regKey?.DeleteValue(key, false);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "DeleteRegistryValue " + path + " " + key);
            }
        }

        /// <summary>
        /// Deletes the subkey with everything below it.
        /// </summary>
        public static void DeleteSubKey(string path, string subKey)
        {
            try
            {
                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(path, true))
                {
                    regKey?.DeleteSubKeyTree(subKey, false);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "DeleteSubKey " + path + " " + subKey);
            }
        }

        /// <summary>
        /// Names of the subkeys; empty when the key is missing.
        /// </summary>
        public static string[] GetKeyList(string path)
        {
            try
            {
                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(path))
                {
                    return regKey?.GetSubKeyNames() ?? Array.Empty<string>();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "GetKeyList " + path);
                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// The values of the key by name; empty when the key is missing.
        /// </summary>
        public static Dictionary<string, object> GetValueList(string path)
        {
            var values = new Dictionary<string, object>();
            try
            {
                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(path))
                {
                    if (regKey != null)
                    {
                        foreach (string name in regKey.GetValueNames())
                        {
                            values[name] = regKey.GetValue(name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "GetValueList " + path);
            }
            return values;
        }

        /// <summary>
        /// Creates the key (and missing parents); errors reach the caller.
        /// </summary>
        public static void RegistryCreateKey(RegistryKey registryKey, string path)
        {
            registryKey.CreateSubKey(path)?.Dispose();
        }

        public static bool ExistsRegistryKey(RegistryKey registryKey, string path)
        {
            try
            {
                using (RegistryKey regKey = registryKey.OpenSubKey(path))
                {
                    return regKey != null;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "ExistsRegistryKey " + path);
                return false;
            }
        }

        /// <summary>
        /// Moves a key with its values and subkeys to a new name; values already under the new name
        /// are overwritten. Nothing happens when the old key is missing; the old key is deleted
        /// only after the copy succeeded.
        /// </summary>
        public static bool RenameSubKey(RegistryKey registryKey, string path, string newPath)
        {
            try
            {
                using (RegistryKey source = registryKey.OpenSubKey(path))
                {
                    if (source == null)
                    {
                        return false;
                    }
                    using (RegistryKey destination = registryKey.CreateSubKey(newPath))
                    {
                        CopyKey(source, destination);
                    }
                }
                registryKey.DeleteSubKeyTree(path);
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex, "RenameSubKey " + path + " -> " + newPath);
                return false;
            }
        }

        private static void CopyKey(RegistryKey source, RegistryKey destination)
        {
            foreach (string valueName in source.GetValueNames())
            {
                destination.SetValue(valueName, source.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames), source.GetValueKind(valueName));
            }
            foreach (string subKeyName in source.GetSubKeyNames())
            {
                using (RegistryKey sourceSubKey = source.OpenSubKey(subKeyName))
                using (RegistryKey destinationSubKey = destination.CreateSubKey(subKeyName))
                {
                    if (sourceSubKey != null)
                    {
                        CopyKey(sourceSubKey, destinationSubKey);
                    }
                }
            }
        }
    }
}
