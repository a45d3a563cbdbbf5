using QUAROZO.Domain.Models.Phone;
using System;
using System.Globalization;
using System.Windows.Data;

namespace WinClient.Converter
{
    public sealed class LineStateColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((CallStateType)value)
            {
                case CallStateType.Idle:
                default:
                    // Idle and any unlisted state both show the idle colour. App.Current is not
                    // null-checked here, unlike the other converters.
                    return App.Current.ApplicationBase.SKIN.Telephony.LineIdleColor;

                // Active, outgoing started and alerting calls all share the active colour.
                case CallStateType.Active:
                case CallStateType.OutgoingStarted:
                case CallStateType.Alerting:
                    return App.Current.ApplicationBase.SKIN.Telephony.LineActiveColor;

                case CallStateType.Ringing:
                    return App.Current.ApplicationBase.SKIN.Telephony.LineRingingColor;

                case CallStateType.Transfer:
                    return App.Current.ApplicationBase.SKIN.Telephony.LineTransferColor;

                case CallStateType.Hold:
                    return App.Current.ApplicationBase.SKIN.Telephony.LineHoldColor;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
