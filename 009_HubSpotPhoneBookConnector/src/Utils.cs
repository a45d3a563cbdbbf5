/*
 * Reads and writes the connector's settings under HKEY_CURRENT_USER, in an optional context subkey
 * below Defines.APP_REGISTRY_PATH. LoadValues fills the static PluginImpl.AccessToken and
 * HubSpotApi.baseUrl, and SaveValues writes the token back. DeleteValues drops a context's
 * subtree, and GetLegacyClientSetting reads a value from another client's registry key. Errors
 * opening keys are swallowed, which leaves the current values unchanged.
 */
using System;
using Microsoft.Win32;
using static HubSpotPhoneBookConnector.Properties.Resources;

namespace HubSpotPhoneBookConnector
{
    public static class Utils
    {
        public static object GetRegistryValue(string context, string valueName)
        {
            string strAppRegPath = Defines.APP_REGISTRY_PATH + context;

            object valueData;
            try
            {
                // Opened read-only. A missing key or any access error gives null instead of
                // throwing.
                using (RegistryKey regKeyAppRoot = Registry.CurrentUser.OpenSubKey(strAppRegPath))
                {
                    if (regKeyAppRoot == null)
                        return null;
                    valueData = regKeyAppRoot.GetValue(valueName);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return valueData;
        }

        public static void SetRegistryValue(string context, string valueName, object value)
        {
            string strAppRegPath = Defines.APP_REGISTRY_PATH + context;
            try
            {
                // CreateSubKey creates the key path if it doesn't exist. Failures are ignored
                // without notice.
                using (RegistryKey regKeyAppRoot = Registry.CurrentUser.CreateSubKey(strAppRegPath))
                {
                    if (regKeyAppRoot == null)
                        return;
                    regKeyAppRoot.SetValue(valueName, value);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void LoadValues(string context)
        {
            string strAppRegPath = string.IsNullOrEmpty(context) ? Defines.APP_REGISTRY_PATH : Defines.APP_REGISTRY_PATH + @"\" + context;

            RegistryKey regKeyAppRoot;
            try
            {
                // Uses CreateSubKey, so a first load also creates an empty key. If that fails, the
                // static values keep what they held.
                regKeyAppRoot = Registry.CurrentUser.CreateSubKey(strAppRegPath);
            }
            catch (Exception)
            {
                return;
            }

            PluginImpl.AccessToken = LoadValue(regKeyAppRoot, Defines.REGISTRY_KEY_ACCESS_TOKEN);
            string baseUrl = LoadValue(regKeyAppRoot, Defines.REGISTRY_KEY_BASE_URL);
            // An empty value keeps the current base URL, so the API default stays unless a
            // registry value overrides it.
            if (baseUrl != string.Empty)
                HubSpotApi.baseUrl = baseUrl;

            // If not valid => Load values from root
            if (!string.IsNullOrEmpty(context) && string.IsNullOrEmpty(PluginImpl.AccessToken))
            {
                // Falls back to the shared root settings. With context "abc" and no token there,
                // the call repeats for the root key, and its token replaces the empty one. The
                // root call has no context, so the recursion stops after one level.
                LoadValues("");
            }
        }

        private static string LoadValue(RegistryKey regKeyAppRoot, string key)
        {
            string stringData = string.Empty;

            bool bIs1stTryOk = true;
            bool bIs2ndTryOk = true;

            try
            {
                // A REG_MULTI_SZ value is a string array, so this cast throws and leaves
                // stringData empty for the second attempt.
                stringData = (string)(regKeyAppRoot.GetValue(key) ?? string.Empty);
            }
            catch (Exception e)
            {
                bIs1stTryOk = false;
                string errorMessage = e.Message;
            }
            if (stringData == string.Empty)
            {
                try
                {
                    // Joins the array's lines with Environment.NewLine, so ["a", "b"] becomes a,
                    // then a newline, then b. A missing value stays empty. Other types, such as
                    // DWORD, make both casts fail and also return empty.
                    string[] strings = (string[])regKeyAppRoot.GetValue(key);
                    if (strings != null)
                    {
                        foreach (string s in strings)
                        {
                            if (stringData != string.Empty)
                            {
                                stringData = stringData + Environment.NewLine;
                            }
                            stringData = stringData + s;
                        }
                    }
                }
                catch (Exception e)
                {
                    bIs2ndTryOk = false;
                    string errorMessage = e.Message;
                }
            }
            return stringData;
        }

        public static void SaveValues(string context)
        {
            string strAppRegPath = string.IsNullOrEmpty(context) ? Defines.APP_REGISTRY_PATH : Defines.APP_REGISTRY_PATH + @"\" + context;

            RegistryKey regKeyAppRoot;
            try
            {
                regKeyAppRoot = Registry.CurrentUser.CreateSubKey(strAppRegPath);
            }
            catch (Exception)
            {
                return;
            }

            // Only the token is written here. The base URL override is read by LoadValues but not
            // saved.
            regKeyAppRoot.SetValue(Defines.REGISTRY_KEY_ACCESS_TOKEN, PluginImpl.AccessToken);
        }

        public static void DeleteValues(string context)
        {
            // An empty context returns at once, so the root settings are never deleted.
            if (string.IsNullOrEmpty(context))
                return;

            string strAppRegPath = Defines.APP_REGISTRY_PATH;

            try
            {
                using (RegistryKey parent = Registry.CurrentUser.OpenSubKey(strAppRegPath, true))
                {
                    if (parent != null)
                        parent.DeleteSubKeyTree(context);
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        public static string GetLegacyClientSetting(string key)
        {
            // Uses a fixed path to another client's settings that does not depend on the
            // whitelabel name. A missing key, a missing value or any error gives an empty string.
            string strAppRegPath = "Software\\Quarolin\\FenviVex 2go";

            string stringData = string.Empty; ;

            try
            {
                using (RegistryKey parent = Registry.CurrentUser.OpenSubKey(strAppRegPath))
                {
                    if (parent != null)
                        stringData = (string)(parent.GetValue(key) ?? string.Empty);
                }

                return stringData;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
