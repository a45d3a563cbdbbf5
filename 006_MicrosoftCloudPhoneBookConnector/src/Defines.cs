/*
 * Holds the white-label names set through PluginImpl.SetWhitelabelInfo and the settings key names,
 * and builds the registry path again from WhitelabelCompanyNameShort on every read.
 */
namespace MicrosoftCloudPhoneBookConnector
{
    class Defines
    {
        public static string WhitelabelCompanyNameShort = "";
        public static string WhitelabelProductName = "";

        public static readonly string REGISTRY_KEY_CLIENT_ID = "clientId";
        public static readonly string REGISTRY_KEY_USERNAME = "username";
        public static readonly string REG_KEY_LANGUAGE = "language";

        public static string APP_REGISTRY_PATH
        {
            get { return "Software\\" +
                WhitelabelCompanyNameShort +
                "\\MicrosoftCloudConnector\\"; }
        }
    }
}
