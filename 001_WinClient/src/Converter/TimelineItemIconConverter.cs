/*
 * Chooses the skin's call history icon for a timeline entry. Missed calls, other incoming calls,
 * outgoing calls and voice messages each have their own icon, and anything else gets an empty
 * string.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.CallHistory;

namespace WinClient.Converter
{
    /// <summary>
    /// Klasse zur Zuweisung des Icons anhand des VerlaufItems-Enums
    /// </summary>
    public sealed class TimelineItemIconConverter : IValueConverter
    {
        /// <summary>
        /// Requires App.Current, its ApplicationBase and its SKIN to be non-null whenever the
        /// binding is evaluated.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = (TimelineItem)value;
            var skin = App.Current.ApplicationBase.SKIN;

            if (item is CallHistoryItem)
            {
                // Unlike the action text converter, this one gives outgoing calls one icon
                // whatever their duration; any direction other than In counts as outgoing.
                if (item.Direction == DirectionType.In)
                {
                    if (((CallHistoryItem)item).Status == CallStatusType.Missed)
                    {
                        return App.Current.ApplicationBase.SKIN.SVG_CallHistoryTypeMissedCall;
                    }
                    else
                    {
                        return App.Current.ApplicationBase.SKIN.SVG_CallHistoryTypeIncomingCall;
                    }
                }
                else
                {
                    return App.Current.ApplicationBase.SKIN.SVG_CallHistoryTypeOutgoingCall;
                }
            }
            else if (item is VoicemessageItem)
            {
                return App.Current.ApplicationBase.SKIN.SVG_CallHistoryTypeVoicemail;
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
