/*
 * One-way converter from a message's SentStateType to the skin's chat color for that state. It
 * returns "Black" when the application object or the selected color is null.
 */
using static QUAROZO.Domain.Models.Messaging.Message;
using QUAROZO.Language;
using System;
using System.Globalization;
using System.Windows.Data;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.CallHistory;

namespace WinClient.Converter
{
    public sealed class SendStateColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing cast: value must be a SentStateType, and null or any other type throws.
            // Values outside the four named states get the error color, the same as Error.
            switch ((SentStateType)value)
            {
                case SentStateType.Sent:
                    return App.Current?.ApplicationBase.SKIN.Chat.MessageSentColor ?? "Black";
                case SentStateType.Delivered:
                    return App.Current?.ApplicationBase.SKIN.Chat.MessageDeliveredColor ?? "Black";
                case SentStateType.Read:
                    return App.Current?.ApplicationBase.SKIN.Chat.MessageReadColor ?? "Black";
                case SentStateType.Error:
                    return App.Current?.ApplicationBase.SKIN.Chat.MessageErrorColor ?? "Black";
                default:
                    return App.Current?.ApplicationBase.SKIN.Chat.MessageErrorColor ?? "Black";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
