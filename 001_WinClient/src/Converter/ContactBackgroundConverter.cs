/*
 * Returns the skin's background color string for a contact state. Active, Inactive and NoJid each
 * have their own skin entry, and every other state uses the skin's unknown color. "Black" is
 * returned when App.Current is null or the chosen skin value is null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using static QUAROZO.Domain.Models.Messaging.Kontakt;

namespace WinClient.Converter
{
    public sealed class ContactBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed StateType; null makes this cast throw.
            StateType state = (StateType)value;

            switch (state)
            {
                case StateType.Active:
                    return App.Current?.ApplicationBase.SKIN.Contact.ContactStateActiveBackgroundColor ?? "Black";

                case StateType.Inactive:
                    return App.Current?.ApplicationBase.SKIN.Contact.ContactStateInactiveBackgroundColor ?? "Black";

                case StateType.NoJid:
                    return App.Current?.ApplicationBase.SKIN.Contact.ContactStateNoJidBackgroundColor ?? "Black";

                // This branch reads ContactStateUnknownColor, an entry without the "Background"
                // naming of the other three.
                default:
                    return App.Current?.ApplicationBase.SKIN.Contact.ContactStateUnknownColor ?? "Black";
            }
        }
        /// <summary>
        /// One-way only; a two-way binding writing back would throw here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
