/*
 * Looks up a localized resource string after setting the calling thread's UI culture and culture
 * to the plugin's chosen culture. A missing resource gives an empty string.
 */
using System.Globalization;
using System.Threading;
using SilentUrlEventConnector.Properties;

namespace SilentUrlEventConnector
{
    internal class Language
    {
        public static string GetString(string resourceID)
        {
            Thread.CurrentThread.CurrentUICulture = PluginImpl.Culture ?? CultureInfo.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = PluginImpl.Culture ?? Thread.CurrentThread.CurrentCulture;

            return Resources.ResourceManager.GetString(resourceID, Resources.Culture) ?? string.Empty; ;
        }
    }
}
