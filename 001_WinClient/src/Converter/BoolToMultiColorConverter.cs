/*
 * Chooses a brush for a multi-binding from three bound values: a bool condition, the color used
 * when it is true, and the color used when it is false. Each color may be a string that
 * BrushConverter can parse or a Color struct. If the binding does not supply exactly three values,
 * or the chosen color is neither a string nor a Color, or parsing it throws, the converter
 * parameter is tried next. If that also fails, the result is a transparent brush.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace WinClient.Converter
{
    public sealed class BoolToMultiColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 3)
            {
                // A missing or non-bool first value, such as null, counts as false, so the third
                // value is used.
                bool condition = (values[0] is bool) ? (bool)values[0] : false;

                // BrushConverter throws on a string it cannot parse. The empty catch turns that
                // into the fallback path below.
                try
                {
                    if (condition)
                    {
                        SolidColorBrush? conditionTrue = GetColorBrush(values[1]);
                        if (conditionTrue is not null) return conditionTrue;
                    }
                    else
                    {
                        SolidColorBrush? conditionFalse = GetColorBrush(values[2]);
                        if (conditionFalse is not null) return conditionFalse;
                    }
                }
                catch { }
            }

            // Fallback 
            if (parameter is not null)
            {
                // The parameter is parsed outside the try block, so an unparsable parameter string
                // raises its exception out of Convert.
                SolidColorBrush? parameterBrush = GetColorBrush(parameter);
                if (parameterBrush is not null) return parameterBrush;
            }

            return (SolidColorBrush)(new BrushConverter().ConvertFromString("Transparent"))!;
        }

        /// <summary>
        /// The converter is one-way; a binding that writes back would hit this exception.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A string such as "Red" or "#FF0000" is parsed. A Color is wrapped in a new brush. Any
        /// other type returns null so the caller can move on to its next fallback.
        /// </summary>
        private SolidColorBrush? GetColorBrush(object value)
        {
            if (value is string)
            {
                return (SolidColorBrush)(new BrushConverter().ConvertFromString((string)value))!;
            }
            else if (value is Color)
            {
                Color color = (Color)value;
                return new SolidColorBrush(color);
            }

            return null;
        }
    }
}
