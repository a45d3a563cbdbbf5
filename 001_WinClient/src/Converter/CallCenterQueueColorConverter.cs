/*
 * Returns the skin's color for a call-center agent status, given as a color string rather than a
 * brush. The result is "LightGray" in several cases: the value is null, the status is not one of
 * the five listed, no application is running, or the skin has no color set for that status.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUAROZO.Domain.Models.CallCenter;

namespace WinClient.Converter
{
    public sealed class CallCenterQueueColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This check only guards against null; a non-null value of another type still throws
            // on the unboxing cast.
            if (value is not null)
            {
                CallCenterAgentStatusType callCenterAgentStatus = (CallCenterAgentStatusType)value;

                switch (callCenterAgentStatus)
                {
                    case CallCenterAgentStatusType.Offline:
                        // When App.Current is null, the ?. chain yields null and ?? substitutes
                        // "LightGray". The same happens when the skin color is null.
                        return App.Current?.ApplicationBase.SKIN.CallCenter.AgentOfflineColor ?? "LightGray";

                    case CallCenterAgentStatusType.Active:
                        return App.Current?.ApplicationBase.SKIN.CallCenter.AgentActiveColor ?? "LightGray";

                    case CallCenterAgentStatusType.Paused:
                        return App.Current?.ApplicationBase.SKIN.CallCenter.AgentPausedColor ?? "LightGray";

                    case CallCenterAgentStatusType.Reworking:
                        return App.Current?.ApplicationBase.SKIN.CallCenter.AgentReworkingColor ?? "LightGray";

                    case CallCenterAgentStatusType.Unknown:
                        return App.Current?.ApplicationBase.SKIN.CallCenter.AgentUnknownColor ?? "LightGray";
                }
            }
            // Reached for a null value or an enum value outside the five cases.
            return "LightGray";
        }

        /// <summary>
        /// The converter is one-way; write-back bindings would throw here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
