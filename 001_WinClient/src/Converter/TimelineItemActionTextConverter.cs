/*
 * Picks a localized action text for a timeline entry from its concrete type, direction, call
 * status and call duration. Entries of any other type get an empty string.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Language;

namespace WinClient.Converter
{
    /// <summary>
    /// Action Text des VerlaufEintrags
    /// </summary>
    public sealed class TimelineItemActionTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a TimelineItem makes this cast throw.
            var item = (TimelineItem)value;

            if (item is CallHistoryItem)
            {
                // Any direction other than In counts as outgoing. For incoming calls, Missed gives
                // the missed-call text and every other status the incoming text. For outgoing
                // calls, a Dauer of exactly 0 gives the not-connected text and any other value the
                // outgoing text.
                if (item.Direction == DirectionType.In)
                {
                    if (((CallHistoryItem)item).Status == CallStatusType.Missed)
                    {
                        return Localization.GetString(@"Verlauf_Action_MissedCall");
                    }

                    return Localization.GetString(@"Verlauf_Action_Incoming_Call");
                }
                else
                {
                    if (((CallHistoryItem)item).Dauer == 0)
                    {
                        return Localization.GetString(@"Verlauf_Action_NotConnected");
                    }

                    return Localization.GetString(@"Verlauf_Action_Outgoing_Call");
                }
            }
            else if (item is VoicemessageItem)
            {
                return Localization.GetString(@"Verlauf_Action_Voicemail");
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
