/*
 * Shows or collapses an element by comparing a bound int against a comparison in the converter
 * parameter, such as "<3". A regular expression splits the parameter into operator and number, and
 * the matching comparison picks Visible or Collapsed. Non-int values, non-string parameters,
 * unparsable text and unknown operators all collapse.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;

namespace WinClient.Converter
{
    public sealed class NumberCompareVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int && parameter is string)
            {
                int number = (int)value;
                string op;
                int comparand;

                try
                {
                    // Because the lazy operator group must be followed by digits, it still takes
                    // all operator characters. Example: "!=0" gives "!=" and 0, so a bound value
                    // of 2 is Visible. Text before the operator is skipped.
                    string pattern = @"(?<Operator>[=><!]+?)(?<Number>\d+)";
                    Match m = Regex.Match((string)parameter, pattern, RegexOptions.ExplicitCapture);
                    if (m.Success)
                    {
                        op = m.Groups["Operator"].Value;
                        // A number too large for int throws here and ends in Collapsed through the
                        // catch.
                        comparand = int.Parse(m.Groups["Number"].Value);
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {
                    return Visibility.Collapsed;
                }
                // Accepted operators are ==, =, !=, >=, <=, > and <. Sequences such as "=>" or a
                // lone "!" collapse.
                switch (op)
                {
                    case "==":
                    case "=": return number == comparand ? Visibility.Visible : Visibility.Collapsed;
                    case "!=": return number != comparand ? Visibility.Visible : Visibility.Collapsed;
                    case ">=": return number >= comparand ? Visibility.Visible : Visibility.Collapsed;
                    case "<=": return number <= comparand ? Visibility.Visible : Visibility.Collapsed;
                    case ">": return number > comparand ? Visibility.Visible : Visibility.Collapsed;
                    case "<": return number < comparand ? Visibility.Visible : Visibility.Collapsed;
                    default: return Visibility.Collapsed;
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
