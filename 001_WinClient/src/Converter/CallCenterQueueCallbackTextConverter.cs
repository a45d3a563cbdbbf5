/*
 * Maps a callback status to localized text, mirroring the icon converter's cases. Each state has
 * its own resource key, and any unlisted value falls back to the "None" text. The returned string
 * comes from Localization.GetString, so it follows whatever language that lookup uses.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Language;

namespace WinClient.Converter
{
    public sealed class CallCenterQueueCallbackTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed CallerHistoryInfoCallbackStatusType; null makes this cast
            // throw.
            CallerHistoryInfoCallbackStatusType callbackState = (CallerHistoryInfoCallbackStatusType)value;

            switch (callbackState)
            {
                case CallerHistoryInfoCallbackStatusType.NoCallbackRequested:
                    return Localization.GetString("CallCenterQueueCallbackView_Status_None");

                case CallerHistoryInfoCallbackStatusType.CallbackRequested:
                    return Localization.GetString("CallCenterQueueCallbackView_Status_Requested");

                case CallerHistoryInfoCallbackStatusType.CallbackInProgress:
                    return Localization.GetString("CallCenterQueueCallbackView_Status_InProgress");

                case CallerHistoryInfoCallbackStatusType.CallbackCompleted:
                    return Localization.GetString("CallCenterQueueCallbackView_Status_Completed");

                // Values outside the four named members reuse the "None" key, so they read the
                // same as "no callback requested".
                default:
                    return Localization.GetString("CallCenterQueueCallbackView_Status_None");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
