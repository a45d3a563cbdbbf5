/*
 * Holds the connector's string constants: the whitelabel names set by the host, the settings path
 * built from them, the names of the stored settings, and the phone-number format templates that
 * FormatPhoneNumber fills.
 */
namespace SilentUrlEventConnector
{
    internal class Defines
    {
        public static string WhitelabelCompanyNameShort = string.Empty;
        public static string WhitelabelProductName = string.Empty;
        /// <summary>
        /// Computed on every read, so it reflects the company short name once SetWhitelabelInfo has
        /// set it.
        /// </summary>
        public static string APP_REGISTRY_PATH => $"Software\\{WhitelabelCompanyNameShort}\\SilentUrlEventConnector\\";

        public static readonly string REGISTRY_KEY_INCOMING = "incoming";
        public static readonly string REGISTRY_KEY_OUTGOING = "outgoing";
        public static readonly string REGISTRY_KEY_ESTABLISHED = "established";
        public static readonly string REGISTRY_KEY_CLEARED = "cleared";
        public static readonly string REGISTRY_KEY_MISSED = "missed";
        public static readonly string REGISTRY_KEY_MINIMUM_DURATION = "minimumDuration";
        public static readonly string REGISTRY_KEY_ONLY_EXTERN_INCOMING = "onlyExternIncoming";
        public static readonly string REGISTRY_KEY_ONLY_EXTERN_OUTGOING = "onlyExternOutgoing";
        public static readonly string REGISTRY_KEY_ONLY_EXTERN_ESTABLISHED = "onlyExternEstablished";
        public static readonly string REGISTRY_KEY_ONLY_EXTERN_CLEARED = "onlyExternCleared";
        public static readonly string REGISTRY_KEY_ONLY_EXTERN_MISSED = "onlyExternMissed";
        public static readonly string REGISTRY_KEY_USER_NAME = "userName";
        public static readonly string REGISTRY_KEY_USER_NUMBER = "userNumber";

        /// <summary>
        /// In the templates, FormatPhoneNumber replaces C with the country code, A with the area
        /// code and N with the rest; other characters stay. With country 49, area 30 and rest
        /// 123456, "+C (0)A N" gives "+49 (0)30 123456" and "00CAN" gives "004930123456".
        /// </summary>
        public static readonly string REGISTRY_KEY_NUMBER_FORMAT = "numberFormat";
        public static readonly string REGISTRY_KEY_NUMBER_FORMAT_DEFAULT = "+CAN";
        public static readonly string REGISTRY_KEY_NUMBER_FORMAT_PLUS = "+CAN";
        public static readonly string REGISTRY_KEY_NUMBER_FORMAT_E123 = "+C A N";
        public static readonly string REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO = "+C0AN";
        public static readonly string REGISTRY_KEY_NUMBER_FORMAT_ZERO = "00CAN";
        public static readonly string REGISTRY_KEY_NUMBER_FORMAT_ZERO_ZERO = "00C0AN";
        public static readonly string REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO_BRACKET = "+C (0)A N";
        /// <summary>
        /// Read through Utils.GetLegacyClientSetting when Init gets no language in its config.
        /// </summary>
        public static readonly string REG_KEY_LANGUAGE = "language";
    }
}
