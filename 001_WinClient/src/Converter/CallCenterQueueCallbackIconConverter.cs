/*
 * Maps a callback status to the matching SVG resource on the static Skin object, for display in
 * the call-center queue. The no-callback state and any value outside the four named states both
 * show the "none" icon. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUAROZO.Domain.Models.CallHistory;
using static WinClient.Model.SkinManager;

namespace WinClient.Converter
{
    public sealed class CallCenterQueueCallbackIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed CallerHistoryInfoCallbackStatusType; null makes this cast
            // throw.
            CallerHistoryInfoCallbackStatusType callbackState = (CallerHistoryInfoCallbackStatusType)value;

            switch (callbackState)
            {
                case CallerHistoryInfoCallbackStatusType.NoCallbackRequested:
                    return Skin.SVG_CallCenterQueueCallbackNone;

                case CallerHistoryInfoCallbackStatusType.CallbackRequested:
                    return Skin.SVG_CallCenterQueueCallbackRequested;

                case CallerHistoryInfoCallbackStatusType.CallbackInProgress:
                    return Skin.SVG_CallCenterQueueCallbackInProgress;

                case CallerHistoryInfoCallbackStatusType.CallbackCompleted:
                    return Skin.SVG_CallCenterQueueCallbackCompleted;

                // Catches values outside the named members, such as an integer cast to the enum,
                // and shows them as having no callback.
                default:
                    return Skin.SVG_CallCenterQueueCallbackNone;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
