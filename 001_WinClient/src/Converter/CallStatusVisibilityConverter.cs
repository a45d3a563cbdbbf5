/*
 * Shows or hides in-call controls. The bound value is the current call state, and the converter
 * parameter names the control. HOLD is shown while the call is Active or on Hold, so the control
 * stays visible while the call is held. TRANSFER also appears for Queued calls. RECORD and KEYPAD
 * appear only for Active calls. CALLBACKMESSAGE is shown across the whole range of ringing,
 * active, transfer, hold, queue and conference states. Any other parameter or state collapses the
 * control.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using QUAROZO.Domain.Models.Phone;

namespace WinClient.Converter
{
    public sealed class CallStatusVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed CallStateType; null or another type makes the unboxing
            // cast throw.
            CallStateType callState = (CallStateType)value;

            // Control names are matched exactly and case-sensitively. A null parameter or any
            // other name falls through to Collapsed.
            switch ((string)parameter)
            {
                case "HOLD":
                    {
                        if (callState == CallStateType.Active ||
                           callState == CallStateType.Hold)
                        {
                            return Visibility.Visible;
                        }
                    }
                    break;

                case "TRANSFER":
                    {
                        if (callState == CallStateType.Active ||
                            callState == CallStateType.Hold ||
                            callState == CallStateType.Queued)
                        {
                            return Visibility.Visible;
                        }
                    }
                    break;

                case "RECORD":
                    {
                        if (callState == CallStateType.Active)
                        {
                            return Visibility.Visible;
                        }
                    }
                    break;

                case "KEYPAD":
                    {
                        if (callState == CallStateType.Active)
                        {
                            return Visibility.Visible;
                        }
                    }
                    break;

                // Exactly these ten states show the callback message; every CallStateType member
                // not listed here collapses it.
                case "CALLBACKMESSAGE":
                    {
                        if (callState == CallStateType.PreAlerting ||
                            callState == CallStateType.Ringing ||
                            callState == CallStateType.Active ||
                            callState == CallStateType.Transfer ||
                            callState == CallStateType.Transfered ||
                            callState == CallStateType.Forwarded ||
                            callState == CallStateType.Hold ||
                            callState == CallStateType.Queued ||
                            callState == CallStateType.Conference ||
                            callState == CallStateType.LeavingConference)
                        {
                            return Visibility.Visible;
                        }
                    }
                    break;
            }

            // Collapsed rather than Hidden, so a hidden control frees its layout space.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
