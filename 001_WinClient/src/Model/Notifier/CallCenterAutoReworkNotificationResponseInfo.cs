/*
 * Response type for call-center auto-rework notifications; it adds no members to its base.
 */
namespace WinClient.Model.Notifier
{
    public class CallCenterAutoReworkNotificationResponseInfo : NotificationResponseInfo
    {
    }
}
