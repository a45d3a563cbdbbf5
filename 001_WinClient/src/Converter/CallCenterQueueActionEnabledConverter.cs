/*
 * Decides whether a call-center queue action is enabled, using the agent's status as the bound
 * value and the action name as the converter parameter. LOGIN is enabled only when the agent is
 * Offline. LOGOUT is enabled from Active, Paused or Reworking. PAUSE and REWORKING are enabled
 * only from Active. UNPAUSE is enabled from Paused or Reworking. An unrecognised action name gives
 * false, and so does the Unknown status for every action.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using QUAROZO.Domain.Models.CallCenter;
using QUAROZO.Domain.Services.Logging;

namespace WinClient.Converter
{
    public sealed class CallCenterQueueActionEnabledConverter : IValueConverter
    {
        /// <summary>
        /// Logger obtained for the declaring type through reflection, so the log source is this
        /// converter class.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed CallCenterAgentStatusType; null or another type makes this
            // unboxing cast throw.
            CallCenterAgentStatusType callCenterAgentState = (CallCenterAgentStatusType)value;

            // Matching is exact and case-sensitive. A null parameter or a name such as "login"
            // matches no case and falls through to false.
            switch ((string)parameter)
            {
                case "LOGIN":
                    {
                        if (callCenterAgentState == CallCenterAgentStatusType.Offline)
                        {
                            return true;
                        }
                    }
                    break;

                case "LOGOUT":
                    {
                        if (callCenterAgentState == CallCenterAgentStatusType.Active ||
                            callCenterAgentState == CallCenterAgentStatusType.Paused ||
                            callCenterAgentState == CallCenterAgentStatusType.Reworking)
                        {
                            return true;
                        }
                    }
                    break;

                case "PAUSE":
                    {
                        if (callCenterAgentState == CallCenterAgentStatusType.Active)
                        {
                            return true;
                        }
                    }
                    break;

                // Uses the same rule as PAUSE: entering rework is only offered while the agent is
                // Active.
                case "REWORKING":
                    {
                        if (callCenterAgentState == CallCenterAgentStatusType.Active)
                        {
                            return true;
                        }
                    }
                    break;

                // Leaving either the paused or the reworking state goes through this same action.
                case "UNPAUSE":
                    {
                        if (callCenterAgentState == CallCenterAgentStatusType.Paused ||
                            callCenterAgentState == CallCenterAgentStatusType.Reworking)
                        {
                            return true;
                        }
                    }
                    break;
            }

            // Reached for every status and parameter pair that no case accepted.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
