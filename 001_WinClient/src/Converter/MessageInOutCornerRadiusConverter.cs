/*
 * Chooses a message bubble's corner radius from its direction, using the skin's message radius.
 * Outgoing messages round the top-right and bottom-right corners. Incoming messages round the
 * top-left and bottom-left corners. Other directions get square corners.
 */
using QUAROZO.Domain.Models.Others;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WinClient.Converter
{
    public sealed class MessageInOutCornerRadiusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws when the value is null or is not a DirectionType.
            switch ((DirectionType)value)
            {
                case DirectionType.Out:
                    // CornerRadius arguments run top-left, top-right, bottom-right, bottom-left.
                    return new CornerRadius(0, (App.Current?.ApplicationBase.SKIN.Message.MessageCornerRadius ?? 0), App.Current.ApplicationBase.SKIN.Message.MessageCornerRadius, 0);
                case DirectionType.In:
                    return new CornerRadius((App.Current?.ApplicationBase.SKIN.Message.MessageCornerRadius ?? 0), 0, 0, App.Current.ApplicationBase.SKIN.Message.MessageCornerRadius);
                default:
                    return new CornerRadius(0);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
