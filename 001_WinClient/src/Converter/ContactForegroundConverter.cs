/*
 * Maps a contact's StateType to a foreground colour string taken from the current skin's contact
 * settings, for one-way bindings. Active, Inactive and NoJid each have their own skin entry, and
 * any other value falls back to the unknown-state colour.
 */
using static QUAROZO.Domain.Models.Messaging.Kontakt;
using System;
using System.Globalization;
using System.Windows.Data;

namespace WinClient.Converter
{
    [ValueConversion(typeof(StateType), typeof(string))]
    public sealed class ContactForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is null or is not a StateType.
            StateType state = (StateType)value;
            switch (state)
            {
                case StateType.Active:
                    // The result is "Black" when App.Current is null or the chosen skin colour
                    // itself is null.
                    return App.Current?.ApplicationBase.SKIN.Contact.ContactStateActiveForegroundColor ?? "Black";
                case StateType.Inactive:
                    return App.Current?.ApplicationBase.SKIN.Contact.ContactStateInactiveForegroundColor ?? "Black";
                case StateType.NoJid:
                    return App.Current?.ApplicationBase.SKIN.Contact.ContactStateNoJidForegroundColor ?? "Black";
                default:
                    return App.Current?.ApplicationBase.SKIN.Contact.ContactStateUnknownColor ?? "Black";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way binding is supported, so converting back throws.
            throw new NotImplementedException();
        }
    }
}
