/*
 * Decides whether a column's right-hand border should be visible, given a column index and the
 * DataGrid's column list as the two bound values. The border is collapsed for index -1, for
 * indexes at or past the last visible column, for the highest display index, and for any malformed
 * input. ConvertBack returns null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WinClient.Converter
{
    public class IsLastColumnConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a Visibility target is handled; for other targets the binding keeps its current
            // value.
            if (targetType != typeof(Visibility))
            {
                return Binding.DoNothing;
            }

            if (values.Length != 2)
            {
                return Visibility.Collapsed;
            }

            var rightBorderColumnIndex = values[0];
            int rightBorderValue;

            if (rightBorderColumnIndex is int)
                rightBorderValue = (int)rightBorderColumnIndex;
            else
                return Visibility.Collapsed;

            var columns = values[1] as System.Collections.Generic.IList<System.Windows.Controls.DataGridColumn>;

            if (columns == null)
            {
                return Visibility.Collapsed;
            }

            if (rightBorderValue == -1) return Visibility.Collapsed;

            try
            {
                // Counts trailing columns, by list position, that are not Visible. Example: with 5
                // columns and the last two collapsed, hiddenCols is 2, so any index of 2 or more
                // collapses. If no column is Visible, the count stays 0.
                int hiddenCols = 0;
                for (int i = columns.Count - 1; i >= 0; i--)
                {
                    if (columns[i].Visibility == Visibility.Visible)
                    {
                        hiddenCols = columns.Count - i - 1;
                        break;
                    }
                }
                if (rightBorderValue >= columns.Count - hiddenCols - 1) return Visibility.Collapsed;
                var lastColumnDisplayIndex = columns.Max(x => x.DisplayIndex);

                // When two columns share the highest DisplayIndex, the compared index is raised by
                // one, so no border index matches it here.
                if (columns.Count(x => x.DisplayIndex == lastColumnDisplayIndex) > 1)
                {
                    lastColumnDisplayIndex++;
                }

                return rightBorderValue == lastColumnDisplayIndex ? Visibility.Collapsed : Visibility.Visible;
            }
            catch
            {
                // Any exception collapses the border, for example Max on an empty column list.
                return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
