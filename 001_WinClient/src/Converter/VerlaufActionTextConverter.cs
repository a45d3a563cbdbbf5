/*
 * Maps a VerlaufItem.ActionType to its localized action text through Localization.GetString, with
 * one resource key per action; unlisted values give an empty string.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Language;

namespace WinClient.Converter
{
    public sealed class VerlaufActionTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing cast: value must be a boxed VerlaufItem.ActionType, and null or another
            // type throws. Chat and UnreadChat get separate texts here, while the icon converter
            // gives them one shared icon.
            switch ((VerlaufItem.ActionType)value)
            {
                case VerlaufItem.ActionType.IncomingCall:
                    return Localization.GetString(@"Verlauf_Action_Incoming_Call");
                case VerlaufItem.ActionType.OutgoingCall:
                    return Localization.GetString(@"Verlauf_Action_Outgoing_Call");
                case VerlaufItem.ActionType.MissedCall:
                    return Localization.GetString(@"Verlauf_Action_MissedCall");
                case VerlaufItem.ActionType.Chat:
                    return Localization.GetString(@"Verlauf_Action_Chat");
                case VerlaufItem.ActionType.UnreadChat:
                    return Localization.GetString(@"Verlauf_Action_UnreadChat");
                case VerlaufItem.ActionType.Voicemail:
                    return Localization.GetString(@"Verlauf_Action_Voicemail");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only one-way bindings work, because any write-back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
