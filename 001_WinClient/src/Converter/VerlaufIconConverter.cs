/*
 * Maps a VerlaufItem.ActionType to an icon name string, or to an empty string for unlisted values.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using QUAROZO.Domain.Models.CallHistory;

namespace WinClient.Converter
{
    /// <summary>
    /// Klasse zur Zuweisung des Icons anhand des VerlaufItems-Enums
    /// </summary>
    public sealed class VerlaufIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws on null or on a type other than ActionType. Some actions share a
            // name: Chat and UnreadChat both give "ts_chat", and MissedCall gives the same
            // "ts_call_incoming" as IncomingCall. The action text and text color converters do
            // treat missed calls separately.
            switch ((VerlaufItem.ActionType)value)
            {
                case VerlaufItem.ActionType.Chat:
                    return "ts_chat";
                case VerlaufItem.ActionType.UnreadChat:
                    return "ts_chat";
                case VerlaufItem.ActionType.IncomingCall:
                    return "ts_call_incoming";
                case VerlaufItem.ActionType.OutgoingCall:
                    return "ts_call_outgoing";
                case VerlaufItem.ActionType.Voicemail:
                    return "ts_voicemail"; 
                case VerlaufItem.ActionType.MissedCall:
                    return "ts_call_incoming";   
                default:
                    return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
