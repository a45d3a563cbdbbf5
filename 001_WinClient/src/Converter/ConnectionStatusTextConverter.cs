/*
 * Produces a localized status line for one connection type, chosen by the parameter: "XMPP", "SIP"
 * or "HTTP". The bound value is read as a nullable bool: null means unknown, true means connected
 * and false means disconnected. A null or unrecognised parameter yields an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUAROZO.Language;

namespace WinClient.Converter
{
    public sealed class ConnectionStatusTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is not null)
            {
                // The "as" cast turns a non-string parameter into null, which matches no case and
                // ends at string.Empty.
                switch (parameter as string)
                {
                    case "XMPP":
                        // Null is tested first because the (bool) unboxing cast below would throw
                        // on it; a non-bool value still throws there.
                        if (value is null) return Localization.GetString("Connection_XMPPUnknown");
                        else if ((bool)value == true) return Localization.GetString("Connection_XMPPConnected");
                        else return Localization.GetString("Connection_XMPPDisconnected");

                    case "SIP":
                        if (value is null) return Localization.GetString("Connection_SIPUnknown");
                        else if ((bool)value == true) return Localization.GetString("Connection_SIPConnected");
                        else return Localization.GetString("Connection_SIPDisconnected");

                    case "HTTP":
                        if (value is null) return Localization.GetString("Connection_HTTPUnknown");
                        else if ((bool)value == true) return Localization.GetString("Connection_HTTPConnected");
                        else return Localization.GetString("Connection_HTTPDisconnected");
                }
            }

            // Returned when the parameter is null or names none of the three connections, whatever
            // the value is.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
