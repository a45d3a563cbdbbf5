/*
 * Helpers around the Windows registry that log exceptions instead of throwing. ReadValue reads
 * from an open key. SetRegistryValue writes under HKCU. GetRegistryValue opens a subkey of a given
 * root and reads one value.
 */
using System;
using Microsoft.Win32;

namespace DatevWrapper
{
	public class RegistryUtils
	{
        /// <summary>
        /// Returns null when the key is null, the value is missing, or the read throws.
        /// </summary>
        public static object ReadValue(RegistryKey regKeyAppRoot, string key)
        {
            try
            {
                return regKeyAppRoot?.GetValue(key);
            }
            catch (Exception ex)
            {
                Utils.Log(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Writes only under HKCU and only into an existing key opened for writing; a missing path
        /// is ignored and errors are logged.
        /// </summary>
        public static void SetRegistryValue(string path, string key, object value)
        {
            try
            {
                using (RegistryKey regKeyAppRoot = Registry.CurrentUser.OpenSubKey(path, true))
                {
                    if (regKeyAppRoot != null)
                    {
                        regKeyAppRoot.SetValue(key, value);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Log(ex.Message);
            }
        }

        /// <summary>
        /// Returns the value, or null when the path or value is missing or an exception occurs,
        /// including a null root key.
        /// </summary>
        public static object GetRegistryValue(RegistryKey registryKey, string path, string key)
        {
            object value = string.Empty;

            try
            {
                using (RegistryKey regKeyAppRoot = registryKey.OpenSubKey(path))
                {
                    value = regKeyAppRoot?.GetValue(key);
                }
            }
            catch (Exception ex)
            {
                Utils.Log(ex.Message);
                return null;
            }

            return value;
        }
    }
}
