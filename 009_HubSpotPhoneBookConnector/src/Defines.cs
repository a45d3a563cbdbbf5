/*
 * Holds the registry path and value names that the settings code shares. The path is rebuilt on
 * every read, so it always uses whatever whitelabel company name SetWhitelabelInfo last stored.
 */
using static HubSpotPhoneBookConnector.Properties.Resources;

namespace HubSpotPhoneBookConnector
{
    internal class Defines
    {
        public static string WhitelabelCompanyNameShort = string.Empty;
        public static string WhitelabelProductName = string.Empty;

        public static string APP_REGISTRY_PATH
        {
            get { return "Software\\" + WhitelabelCompanyNameShort + "\\HubSpotConnector\\"; }
        }
        public static readonly string REGISTRY_KEY_ACCESS_TOKEN = "accessToken";
        // When present, replaces HubSpotApi.baseUrl (e.g. a local stand-in).
        public static readonly string REGISTRY_KEY_BASE_URL = "baseUrl";

        public static readonly string REG_KEY_LANGUAGE = "language";
    };
}
