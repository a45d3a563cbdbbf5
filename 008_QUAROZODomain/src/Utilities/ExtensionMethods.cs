using System.Globalization;
using System.Xml;

namespace QUAROZO.NewFramework.ExtensionMethods
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Reads a UTC timestamp as the webservice sends it (e.g. "2024-05-01T10:15:00.000Z") and
        /// returns it in local time; null for an empty or unreadable value.
        /// </summary>
        public static DateTime? ParseUtcDateTimeStringToLocalTime(this string value)
        {
            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime utc))
            {
                return utc.ToLocalTime();
            }
            return null;
        }

        /// <summary>
        /// Reads a duration either as "hh:mm:ss" or as ISO 8601 ("PT1M30S"); null for an empty or
        /// unreadable value.
        /// </summary>
        public static TimeSpan? ParseDuration(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            if (TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out TimeSpan duration))
            {
                return duration;
            }
            try
            {
                return XmlConvert.ToTimeSpan(value);
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
