/*
 * Turns a PresenceInfo into a presence colour string from the skin, keyed on its numeric State.
 * State 1 selects the available colour, 2 the away colour and 3 the do-not-disturb colour. Null or
 * any other State gets the unknown colour.
 */
using QUAROZO.Domain.Models.Messaging;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WinClient.Converter
{
    public sealed class PresenceStatusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both the WPF application and the skin are checked first, so the later fallbacks only
            // apply when a single colour entry is null.
            if(Application.Current == null || App.Current?.ApplicationBase.SKIN == null) return "Black";
            // Null passes this cast and is handled next, but a value of another type throws.
            PresenceInfo state = (PresenceInfo)value;
            if (state == null) return App.Current?.ApplicationBase.SKIN.Presence.PresenceUnknown ?? "Black";
            switch (state.State)
            {
                case 1:
                    return App.Current?.ApplicationBase.SKIN.Presence.PresenceAvailableColor ?? "Black";
                case 2:
                    return App.Current?.ApplicationBase.SKIN.Presence.PresenceAwayColor ?? "Black";
                case 3:
                    return App.Current?.ApplicationBase.SKIN.Presence.PresenceDndColor ?? "Black";
                default:
                    return App.Current?.ApplicationBase.SKIN.Presence.PresenceUnknown ?? "Black";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
