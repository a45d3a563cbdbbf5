/*
 * Keeps four PluginImpl static string settings in the current user's registry, under the
 * application path or under a per-context subkey beneath it. LoadValues fills the static fields
 * from the key, using empty strings for missing values, and SaveValues writes the fields back.
 * DeleteValues removes one context's subkey tree. GetLegacyClientSetting reads a single string
 * from a separate fixed path and returns empty when it cannot.
 */
using System;
using Microsoft.Win32;

#nullable disable
namespace TANSSEventConnector;

internal class Utils
{
    public static void LoadValues(string context)
    {
        // A null or empty context uses the base path; context "A" gives the base path plus "\A".
        string subKeyName = string.IsNullOrEmpty(context) ? Defines.APP_REGISTRY_PATH : Defines.APP_REGISTRY_PATH + "\\" + context;
        RegistryKey registryKey;
        try
        {
            // CreateSubKey also creates a missing key, so loading leaves an empty key behind; if
            // it throws, the fields keep their previous values.
            registryKey = Registry.CurrentUser.CreateSubKey(subKeyName);
        }
        catch (Exception)
        {
            return;
        }
        if (registryKey != null)
        {
            PluginImpl._mitarbeiterID = (string)registryKey.GetValue(Defines.REGISTRY_KEY_MITARBEITER_ID) ?? "";
            PluginImpl._tanssUrl = (string)registryKey.GetValue(Defines.REGISTRY_KEY_TANSS_URL) ?? "";
            PluginImpl._tlsVersion = (string)registryKey.GetValue(Defines.REGISTRY_KEY_TLS_VERSION) ?? "";
            PluginImpl._numberFormat = (string)registryKey.GetValue(Defines.REGISTRY_KEY_NUMBER_FORMAT) ?? "";
        }
    }

    public static void SaveValues(string context)
    {
        string subKeyName = string.IsNullOrEmpty(context) ? Defines.APP_REGISTRY_PATH : Defines.APP_REGISTRY_PATH + "\\" + context;
        RegistryKey registryKey;
        try
        {
            registryKey = Registry.CurrentUser.CreateSubKey(subKeyName);
        }
        catch (Exception)
        {
            // A failed open skips the save with no error reported to the caller.
            return;
        }
        registryKey.SetValue(Defines.REGISTRY_KEY_MITARBEITER_ID, PluginImpl._mitarbeiterID);
        registryKey.SetValue(Defines.REGISTRY_KEY_TANSS_URL, PluginImpl._tanssUrl);
        registryKey.SetValue(Defines.REGISTRY_KEY_TLS_VERSION, PluginImpl._tlsVersion);
        registryKey.SetValue(Defines.REGISTRY_KEY_NUMBER_FORMAT, PluginImpl._numberFormat);
    }

    public static void DeleteValues(string context)
    {
        // This early return keeps the base key, which holds every context, from being deleted.
        if (string.IsNullOrEmpty(context))
        {
            return;
        }
        string name = Defines.APP_REGISTRY_PATH;
        try
        {
            using RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(name, writable: true);
            // The whole context subtree goes, and a missing base key makes this a no-op.
            registryKey?.DeleteSubKeyTree(context);
        }
        catch (Exception)
        {
        }
    }

    public static string GetLegacyClientSetting(string key)
    {
        string name = "Software\\Quarolin\\TeamSIP 2go";
        string result = string.Empty;
        try
        {
            using RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(name);
            if (registryKey != null)
            {
                // A value that is not a string makes the cast throw, which the catch turns into an
                // empty result.
                result = (string)(registryKey.GetValue(key) ?? ((object)string.Empty));
            }
        }
        catch (Exception)
        {
            return string.Empty;
        }
        return result;
    }
}
