/*
 * Carries the user's answer to a notification as a single Action value; subclasses add their own
 * context.
 */
namespace WinClient.Model.Notifier
{
    public class NotificationResponseInfo
    {
        public enum ResonseActions
        {
            PhoneOn,
            PhoneOff,
            PhoneOffConference,
            OpenChat,
            Hold,
            HoldConference,
            Transfer,
            Record,
            Callback,
            SubscriptionYes,
            SubscriptionNo,
            StopCallCenterAutoRework,
        }

        /// <summary>
        /// Left unset, Action is PhoneOn, the first enum member with value 0.
        /// </summary>
        public ResonseActions Action { get; set; }

        public NotificationResponseInfo()
        {

        }
    }
}
