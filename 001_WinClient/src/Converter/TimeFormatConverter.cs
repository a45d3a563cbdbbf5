/*
 * Formats a DateTime for display. If a converter parameter is given, that string is the format.
 * Otherwise the text depends on whether the date is today, yesterday or older, using the patterns
 * of Localization.Culture.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUAROZO.Language;

namespace WinClient.Converter
{
    /// <summary>
    /// Konvertierung eines DateTime-Objekts in eine Uhrzeit (HH:MM)
    /// </summary>
    public sealed class TimeFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null gives an empty string; any other value that is not a DateTime makes the
            // unboxing cast below throw.
            if (value == null)
            {
                return string.Empty;
            }

            DateTime dateTimeValue = (DateTime)value;

            if (parameter != null)
            {
                string convertFormatString = (string)parameter;
                return dateTimeValue.ToString(convertFormatString);
            }
            else
            {
                DateTime now = DateTime.Now;

                System.Globalization.CultureInfo currentCultureInfo = Localization.Culture;
                if (currentCultureInfo != null)
                {
                    // A localized suffix, preceded by a space, is appended after the time only
                    // when the culture's Windows language code is DEU; otherwise there is no
                    // suffix.
                    string timeDescription = currentCultureInfo.ThreeLetterWindowsLanguageName == "DEU" ? " " + Localization.GetString(@"Common_TimeDescription") : string.Empty;

                    // Days are compared by calendar date, not by elapsed hours. A value of 23:50
                    // yesterday, shown at 00:10 today, takes the yesterday branch.
                    if (now.Year == dateTimeValue.Year && now.Month == dateTimeValue.Month && now.Day == dateTimeValue.Day)
                    {
                        return dateTimeValue.ToString(currentCultureInfo.DateTimeFormat.ShortTimePattern) + timeDescription;
                    }
                    else
                    {
                        // AddDays handles month and year turns, so on 1 January yesterday is 31
                        // December of the previous year. Dates two or more days back, and future
                        // dates, get the long date plus the short time.
                        DateTime yesterday = now.AddDays(-1);
                        if (yesterday.Year == dateTimeValue.Year && yesterday.Month == dateTimeValue.Month && yesterday.Day == dateTimeValue.Day)
                        {
                            return Localization.GetString(@"Common_Yesterday") + ", " + dateTimeValue.ToString(currentCultureInfo.DateTimeFormat.ShortTimePattern) + timeDescription;
                        }
                        else
                        {
                            return dateTimeValue.ToString(currentCultureInfo.DateTimeFormat.LongDatePattern) + " " + dateTimeValue.ToString(currentCultureInfo.DateTimeFormat.ShortTimePattern) + timeDescription;
                        }
                    }
                }
            }

            // Reached only when Localization.Culture is null; ToString then uses the current
            // thread culture.
            return dateTimeValue.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
