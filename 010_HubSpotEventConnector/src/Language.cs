using System.Globalization;
using System.Threading;

namespace HubSpotEventConnector
{
	public class Language
	{
		/// <summary>
		/// Looks a text up in the plug-in's resources in PluginImpl.Culture; a missing key yields
		/// an empty string.
		/// </summary>
		public static string GetString(string resourceID)
		{
			Thread.CurrentThread.CurrentUICulture = PluginImpl.Culture ?? CultureInfo.CurrentCulture;

			return Properties.Resources.ResourceManager.GetString(resourceID, Properties.Resources.Culture) ?? string.Empty;
		}
	}
}
