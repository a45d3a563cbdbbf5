/*
 * Holds the registry names, the whitelabel names and the phone number templates that the settings
 * dialog and the call handler share. The whitelabel fields start empty and are set at run time,
 * and the registry path is built from them.
 */
using TANSSEventConnector.Properties;

namespace TANSSEventConnector;

internal class Defines
{
    public const string REG_KEY_LANGUAGE = "language";

    public static string WhitelabelCompanyNameShort = string.Empty;
    public static string WhitelabelProductName = string.Empty;

    /// <summary>
    /// Built again on every read, so it uses whatever WhitelabelCompanyNameShort holds at that
    /// moment.
    /// </summary>
    public static string APP_REGISTRY_PATH { get => $"Software\\{WhitelabelCompanyNameShort}\\TANSSEventConnector\\"; }

    public static readonly string REGISTRY_KEY_MITARBEITER_ID = "mitarbeiterID";
    public static readonly string REGISTRY_KEY_TANSS_URL = "tanssUrl";
    public static readonly string REGISTRY_KEY_TLS_VERSION = "tlsVersion";

    /// <summary>
    /// In each template C, A and N are replaced by the country code, area code and local number,
    /// and every other character is kept as written. For example, "+C (0)A N" with 49, 89 and
    /// 123456 gives "+49 (0)89 123456".
    /// </summary>
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT = "numberFormat";
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT_DEFAULT = "+CAN";
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT_PLUS = "+CAN";
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT_E123 = "+C A N";
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO = "+C0AN";
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT_ZERO = "00CAN";
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT_ZERO_ZERO = "00C0AN";
    public static readonly string REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO_BRACKET = "+C (0)A N";
}
