/*
 * Subscription response that adds the other party next to the inherited Action.
 */
namespace WinClient.Model.Notifier
{
    public class SubscriptionNotificationResponseInfo : NotificationResponseInfo
    {
        public string? OtherParty { get; set; }
    }
}
