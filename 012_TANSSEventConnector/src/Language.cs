namespace TANSSEventConnector;

using TANSSEventConnector.Properties;

/// <summary>
/// Language specific utility methods.
/// </summary>
internal class Language
{
    /// <summary>
    /// Helpermethod to get language specific strings.
    /// </summary>
    public static string GetString(string resourceID)
    {
        // set UI language since GetString() is only called when UI is visible
        Thread.CurrentThread.CurrentUICulture = PluginImpl.Culture ?? System.Globalization.CultureInfo.CurrentCulture;
        // This overwrites both the UI and the formatting culture of the calling thread. It uses
        // the system culture until SetLanguage has set PluginImpl.Culture.
        Thread.CurrentThread.CurrentCulture = PluginImpl.Culture ?? System.Globalization.CultureInfo.CurrentCulture;

        // A missing resource ID gives an empty string, never null.
        return Resources.ResourceManager.GetString(resourceID,Resources.Culture) ?? string.Empty;
    }
}
