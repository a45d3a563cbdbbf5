/*
 * Compares a bound int against a comparison written in the converter parameter, such as ">=5", and
 * returns the outcome as a bool. A regular expression splits the parameter into an operator and a
 * number. A non-int value, a non-string parameter, unparsable text or an unknown operator all
 * yield false.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace WinClient.Converter
{
    public sealed class NumberCompareBoolConverter : IValueConverter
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
                    // The lazy operator group still takes every operator character before the
                    // digits, because \d+ must follow. So ">=10" gives ">=" and 10. The match may
                    // start anywhere, so "x<3" also parses.
                    string pattern = @"(?<Operator>[=><!]+?)(?<Number>\d+)";
                    Match m = Regex.Match((string)parameter, pattern, RegexOptions.ExplicitCapture);
                    if (m.Success)
                    {
                        op = m.Groups["Operator"].Value;
                        // A digit run beyond int's range makes int.Parse throw, and the catch
                        // turns that into false.
                        comparand = int.Parse(m.Groups["Number"].Value);
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    return false;
                }
                // Mixed sequences such as "=>" or a lone "!" reach the default case.
                switch (op)
                {
                    case "==":
                    case "=": return number == comparand;
                    case "!=": return number != comparand;
                    case ">=": return number >= comparand;
                    case "<=": return number <= comparand;
                    case ">": return number > comparand;
                    case "<": return number < comparand;
                    default: return false;
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
