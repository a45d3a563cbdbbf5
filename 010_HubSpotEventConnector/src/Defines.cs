namespace HubSpotEventConnector
{
	internal class Defines
	{
		public static string WhitelabelCompanyNameShort = string.Empty;
		public static string WhitelabelProductName = string.Empty;

		/// <summary>
		/// Built on every read, so the whitelabel name set through SetWhitelabelInfo reaches all
		/// later registry calls. Ends in a backslash, as GetRegistryValue relies on.
		/// </summary>
		public static string APP_REGISTRY_PATH
		{
			get { return "Software\\" + WhitelabelCompanyNameShort + "\\HubSpotEventConnector\\"; }
		}

		public static readonly string REGISTRY_KEY_ACCESS_TOKEN = "accessToken";
		// When present, replaces HubSpotApi.baseUrl (e.g. a local stand-in).
		public static readonly string REGISTRY_KEY_BASE_URL = "baseUrl";

		public static readonly string REG_KEY_LANGUAGE = "language";
	}
}
