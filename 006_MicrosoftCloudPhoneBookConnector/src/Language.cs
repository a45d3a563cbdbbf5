/*
 * Returns localized resource strings. It first sets the calling thread's UI and formatting culture
 * to PluginImpl.Culture, or to the current culture when none is set, and returns an empty string
 * for a missing key.
 */
using System.Globalization;
using System.Resources;
using System.Threading;
using MicrosoftCloudPhoneBookConnector.Properties;

namespace MicrosoftCloudPhoneBookConnector
{
	public class Language
	{
		public static string GetString(string resourceID)
		{
			Thread.CurrentThread.CurrentUICulture = PluginImpl.Culture ?? CultureInfo.CurrentCulture; ;
			Thread.CurrentThread.CurrentCulture = PluginImpl.Culture ?? CultureInfo.CurrentCulture;
			return Resources.ResourceManager.GetString(resourceID, Resources.Culture) ?? string.Empty;
		}
	}
}
