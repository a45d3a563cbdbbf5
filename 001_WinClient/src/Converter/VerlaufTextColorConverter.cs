/*
 * Maps a VerlaufItem.ActionType to a skin text color for history entries, using "Black" when the
 * application object or the selected color is null.
 */
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Language;
using System;
using System.Globalization;
using System.Windows.Data;

namespace WinClient.Converter
{
    public sealed class VerlaufTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Three color groups: Chat, incoming calls, outgoing calls and any unlisted value use
            // the normal text color; missed calls and voicemails share the missed-call color;
            // UnreadChat has its own color. The cast throws on null.
            switch ((VerlaufItem.ActionType)value)
            {
                case VerlaufItem.ActionType.Chat:
                case VerlaufItem.ActionType.IncomingCall:
                case VerlaufItem.ActionType.OutgoingCall:
                    return App.Current?.ApplicationBase.SKIN.Verlauf.VerlaufTextColor ?? "Black";
                case VerlaufItem.ActionType.MissedCall:
                case VerlaufItem.ActionType.Voicemail:
                    return App.Current?.ApplicationBase.SKIN.Verlauf.VerlaufMissedCallTextColor ?? "Black";
                case VerlaufItem.ActionType.UnreadChat:
                    return App.Current?.ApplicationBase.SKIN.Verlauf.VerlaufUnreadChatTextColor ?? "Black";
                default:
                    return App.Current?.ApplicationBase.SKIN.Verlauf.VerlaufTextColor ?? "Black";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
