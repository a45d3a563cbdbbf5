/*
 * Looks up localized UI text, first setting the thread's cultures to the plugin's chosen culture.
 * When Resources.Culture is null, ResourceManager falls back to that UI culture. A missing
 * resource ID yields an empty string rather than null.
 */
using System.Resources;
using System.Threading;
using static HubSpotPhoneBookConnector.Properties.Resources;

namespace HubSpotPhoneBookConnector
{
    public class Language
    {
        public static string GetString(string resourceID)
        {
            Thread.CurrentThread.CurrentUICulture = PluginImpl.Culture ?? System.Globalization.CultureInfo.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = PluginImpl.Culture ?? System.Globalization.CultureInfo.CurrentCulture;

            string strText = HubSpotPhoneBookConnector.Properties.Resources.ResourceManager.GetString(resourceID, HubSpotPhoneBookConnector.Properties.Resources.Culture);
            if (strText != null)
                return strText;
            else
                return string.Empty;
        }
    }
}
