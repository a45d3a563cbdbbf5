/*
 * Text message request that carries the other party and the message. ItemSortId is a fixed
 * read-only value shared by every instance.
 */
namespace WinClient.Model.Notifier
{
    public class TextMessageNotificationRequestInfo : NotificationRequestInfo
    {
        public readonly string ItemSortId = "A";

        public string? OtherParty { get; set; }

        public string? Message { get; set; }
    }
}
