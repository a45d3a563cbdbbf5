/*
 * Negates a boolean in both directions, so it also works in two-way bindings. Null is treated as
 * false and becomes true, while a non-bool value throws on the cast.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WinClient.Converter
{
    public sealed class InvertBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !((value != null) && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !((value != null) && (bool)value);
        }
    }
}
