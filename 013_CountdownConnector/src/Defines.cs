using System;
namespace CountdownConnector
{
    /// <summary>
    /// Static values shared across the plugin. The whitelabel names must be assigned before
    /// settings are first loaded.
    /// </summary>
    class Defines
    {
        /// <summary>
        /// Lowercased whitelabel name without blanks. Is set in the calling whitelabel build.
        /// </summary>
        public static string WhitelabelCompanyNameShort = string.Empty;

        /// <summary>
        /// Whitelabel product name as visible for the user. Is set in the calling whitelabel build.
        /// </summary>
        public static string WhitelabelProductName = string.Empty;

        /// <summary>
        /// Registry key name for the maximum intern length setting
        /// </summary>
        public static readonly string REGISTRY_KEY_MAX_INTERN_LENGTH = "maxinternlength";

        /// <summary>
        /// Registry key in our custom config directory for language preference
        /// </summary>
        public static readonly string REG_KEY_LANGUAGE = "language";

        /// <summary>
        /// Returns the local application data directory type used by this plugin.
        /// </summary>
        public static string AppDataLocalPath
        {
            // Null names are treated as empty, and the path always ends with a backslash so file
            // names can be appended directly.
            get { return $@"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\{WhitelabelCompanyNameShort ?? string.Empty}\{WhitelabelProductName ?? string.Empty}\"; }
        }
    }
}
