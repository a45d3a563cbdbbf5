/*
 * Static helpers for localized text: GetString looks up a resource string and, when Culture is
 * set, first applies it to the calling thread's UI and formatting cultures; the two mapping
 * methods translate three-letter codes into cultures or language tags.
 */
using System.Globalization;
using System.Threading;

namespace QUAROZO.Language
{
    public static class Localization 
    {
        public static CultureInfo? Culture { get; set; }
        
        public static string GetString(string resourceID)
        {
            if (Culture != null) {
                // The change stays on the thread after the call, while the lookup below uses
                // Resources.Culture, not Culture.
                Thread.CurrentThread.CurrentUICulture = Culture;
                Thread.CurrentThread.CurrentCulture = Culture;
            }

            return Resources.ResourceManager.GetString(resourceID, Resources.Culture) ?? string.Empty;
        }

        /// <summary>
        /// Unknown or null codes fall back to German; for example, "xyz" gives de.
        /// </summary>
        public static CultureInfo GetCultureFrom3LetterAcronym(string acronym) {
            return acronym switch
            {
                "deu" => new CultureInfo("de"),
                "enu" => new CultureInfo("en"),
                "fra" => new CultureInfo("fr"),
                _ => new CultureInfo("de"),
            };
        }

        /// <summary>
        /// Same mapping and German fallback as above, returning the tag string instead.
        /// </summary>
        public static string IETF_From3LetterAcronym(string acronym) {
            return acronym switch {
                "deu" => "de",
                "enu" => "en",
                "fra" => "fr",
                _ => "de",
            };
        }
    }
}
