/*
 * Maps a contact's phone status to a presence colour string from the skin. Busy uses the on-phone
 * colour, Idle the available colour, and Unavailable or any other value the unknown colour.
 * "Black" is returned when App.Current or the chosen skin value is null.
 */
using QUAROZO.Domain.Models.Contacts;
using System;
using System.Globalization;
using System.Windows.Data;

namespace WinClient.Converter
{
    [ValueConversion(typeof(ContactStatus.Phone), typeof(string))]
    public sealed class PhoneStatusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is null or is not a ContactStatus.Phone.
            ContactStatus.Phone state = (ContactStatus.Phone)value;
            switch (state)
            {
                case ContactStatus.Phone.Busy:
                    return App.Current?.ApplicationBase.SKIN.Presence.PresenceOnPhoneColor ?? "Black";
                case ContactStatus.Phone.Idle:
                    return App.Current?.ApplicationBase.SKIN.Presence.PresenceAvailableColor ?? "Black";
                // An unreachable phone is not shown as available; it gets the unknown colour.
                case ContactStatus.Phone.Unavailable:
                    return App.Current?.ApplicationBase.SKIN.Presence.PresenceUnknown ?? "Black";
                default:
                    // Values outside the three listed statuses also get the unknown colour.
                    return App.Current?.ApplicationBase.SKIN.Presence.PresenceUnknown ?? "Black";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
