/*
 * Formats a nullable DateTime with a fixed day.month.year 24-hour pattern. Null and
 * DateTime.MinValue both become an empty string, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WinClient.Converter
{
    public sealed class DateTimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Casting to DateTime? accepts a boxed DateTime or null, and throws on any other type.
            DateTime? dateValue = (DateTime?)value;
            if (dateValue != null)
            {
                if (dateValue == DateTime.MinValue) return string.Empty;
                return dateValue?.ToString("dd.MM.yyyy HH:mm:ss") ?? string.Empty;
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
