/*
 * Logical AND over bindings: the result is true only when every IConvertible value converts to
 * true.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Globalization;

namespace WinClient.Converter
{
    public class BooleanAndConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // OfType drops nulls and non-convertible values, so (true, null) gives true and an
            // empty array also gives true.
            return values.OfType<IConvertible>().All(System.Convert.ToBoolean);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
