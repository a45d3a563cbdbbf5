/*
 * Turns two boolean flags into Visible or Collapsed, depending on a string parameter compared
 * without regard to case. The "profilesselected" and "profilesunselected" cases read only the
 * first flag. The "devicesselected" and "devicesunselected" cases read both flags. Any other
 * parameter, or a condition that does not hold, falls through to Collapsed, and converting back
 * always throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace WinClient.Converter
{
    public class AudioDevicesSelectionTypeVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than two values returns Collapsed, which keeps the values[1] reads below in
            // range. Each value must be a boxed bool, or the casts throw.
            if (values == null || values.Length < 2)
            {
                return Visibility.Collapsed;
            }

            if (parameter is string parameterString && parameterString.ToLower() == "profilesselected")
            {
                if ((bool)values[0])
                {
                    return Visibility.Visible;
                }
            }
            else if (parameter is string parameterString1 && parameterString1.ToLower() == "profilesunselected")
            {
                if (!(bool)values[0])
                {
                    return Visibility.Visible;
                }
            }
            else if (parameter is string parameterString2 && parameterString2.ToLower() == "devicesselected")
            {
                // Visible only when both flags are false. For example, (false, false) gives
                // Visible and (true, false) gives Collapsed.
                if (!(bool)values[0] && !(bool)values[1])
                {
                    return Visibility.Visible;
                }
            }
            else if (parameter is string parameterString3 && parameterString3.ToLower() == "devicesunselected")
            {
                // Visible when either flag is true, which is the exact opposite of the
                // "devicesselected" case.
                if ((bool)values[0] || (bool)values[1])
                {
                    return Visibility.Visible;
                }
            }

            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
