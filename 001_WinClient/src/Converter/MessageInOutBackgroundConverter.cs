using QUAROZO.Domain.Models.Others;
using System;
using System.Globalization;
using System.Windows.Data;

namespace WinClient.Converter
{
    /// <summary>
    /// Maps a message direction to the skin's background colour of its bubble: outgoing or incoming.
    /// "White" is used when there is no application instance.
    /// </summary>
    public sealed class MessageInOutBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((DirectionType)value)
            {
                case DirectionType.Out:
                    return App.Current?.ApplicationBase.SKIN.Message.MessageOutgoingBackgroundColor ?? "White";
                default:
                    return App.Current?.ApplicationBase.SKIN.Message.MessageIncomingBackgroundColor ?? "White";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
