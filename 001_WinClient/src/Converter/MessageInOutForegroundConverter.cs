using QUAROZO.Domain.Models.Others;
using System;
using System.Globalization;
using System.Windows.Data;

namespace WinClient.Converter
{
    /// <summary>
    /// Maps a message direction to the skin's foreground colour of its bubble: outgoing or incoming.
    /// "Black" is used when there is no application instance.
    /// </summary>
    public sealed class MessageInOutForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((DirectionType)value)
            {
                case DirectionType.Out:
                    return App.Current?.ApplicationBase.SKIN.Message.MessageOutgoingForegroundColor ?? "Black";
                default:
                    return App.Current?.ApplicationBase.SKIN.Message.MessageIncomingForegroundColor ?? "Black";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
