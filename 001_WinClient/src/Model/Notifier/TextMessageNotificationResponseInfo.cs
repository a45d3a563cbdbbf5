/*
 * Text message response that adds the other party next to the inherited Action.
 */
namespace WinClient.Model.Notifier
{
    public class TextMessageNotificationResponseInfo : NotificationResponseInfo
    {
        public string? OtherParty { get; set; }
    }
}
