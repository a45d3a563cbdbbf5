/*
 * Chooses the call-history icon from the skin for a call status. Outgoing and Incoming calls have
 * their own icons. Missed calls, any other enum value and any non-CallStatusType value all show
 * the missed-call icon. When App.Current is null the result is null, because the ! operator does
 * not change the value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUAROZO.Domain.Models.Others;

namespace WinClient.Converter
{
    public sealed class CallHistoryStatusToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type pattern lets null and other types skip straight to the final return instead
            // of throwing.
            if (value is CallStatusType)
            {
                if ((CallStatusType)value == CallStatusType.Outgoing)
                {
                    return App.Current?.ApplicationBase.SKIN.SVG_CallHistoryTypeOutgoingCall!;
                }
                else if ((CallStatusType)value == CallStatusType.Missed)
                {
                    return App.Current?.ApplicationBase.SKIN.SVG_CallHistoryTypeMissedCall!;
                }
                else if ((CallStatusType)value == CallStatusType.Incoming)
                {
                    return App.Current?.ApplicationBase.SKIN.SVG_CallHistoryTypeIncomingCall!;
                }
                else
                {
                    // Any other CallStatusType member shares the missed-call icon.
                    return App.Current?.ApplicationBase.SKIN.SVG_CallHistoryTypeMissedCall!;
                }
            }

            // Used for null or non-CallStatusType values.
            return App.Current?.ApplicationBase.SKIN.SVG_CallHistoryTypeMissedCall!;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
