using System;
using System.IO;
using QUAROZO.Domain.Models.Others;

namespace QUAROZO.Domain.Utilities
{
    /// <summary>
    /// Paths, registry paths, protocol names and number formats of the client. Paths and registry
    /// paths end with a backslash and are built from the whitelabel names of config.ini
    /// (Software\Company\ for the connectors, Software\Company\Product\NET\ for the client).
    /// </summary>
    public static class Constants
    {
        private static AppConfig Config => ApplicationBaseX.Instance().CONFIG;

        public static string RegistryPathClientBaseBase => $"Software\\{Config.WhitelabelCompanyNameShort}\\";
        public static string RegistryPathClientBase => $"{RegistryPathClientBaseBase}{Config.WhitelabelProductNameSanitised}\\";
        public static string RegistryPathClient => RegistryPathClientBase + "NET\\";
        public static string RegistryPathLoginProfiles => RegistryPathClient + "LoginProfiles\\";
        public static string RegistryPathOutlook => RegistryPathClient + "Outlook\\";
        public static string RegistryPathImportContactSources => RegistryPathClientBase + "Import\\";

        public static string AppDataRoamingPath => $"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\\{Config.WhitelabelCompanyNameShort}\\{Config.WhitelabelProductNameSanitised}\\";
        public static string AppDataLocalPath => $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\\{Config.WhitelabelCompanyNameShort}\\{Config.WhitelabelProductNameSanitised}\\";
        public static string SystemTempPath => Path.GetTempPath();

        // Per user below the roaming folder (Utils.CreateWorkingFolders creates them after login).
        private static string UserPath => AppDataRoamingPath + ApplicationBaseX.Instance().MyUsername + "\\";
        public static string AttachmentsPath => UserPath + "Attachments";
        public static string SentAttachmentsPath => UserPath + "SentAttachments";
        public static string VoicemessagesPath => UserPath + "Voicemessages";
        public static string CallRecordingsPath => UserPath + "CallRecordings";
        public static string TemporaryPath => AppDataLocalPath + "Temp";
        public static string UpdatesPath => AppDataLocalPath + "Updates";

        public const string PROTOCOL_CALLTO = "callto";
        public const string PROTOCOL_TEL = "tel";
        public const string PROTOCOL_URL = "url";

        // TAPI number formats: C = country code, A = area code, N = local number.
        public const string NUMBER_FORMAT_PLUS = "+CAN";
        public const string NUMBER_FORMAT_E123 = "+C A N";
        public const string NUMBER_FORMAT_PLUS_ZERO = "+C0AN";
        public const string NUMBER_FORMAT_ZERO = "00CAN";
        public const string NUMBER_FORMAT_ZERO_ZERO = "00C0AN";
        public const string NUMBER_FORMAT_PLUS_ZERO_BRACKET = "+C (0)A N";
        public const string NUMBER_FORMAT_DEFAULT = NUMBER_FORMAT_PLUS;
    }
}
