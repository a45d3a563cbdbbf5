/*
 * Notification request that carries a call-center auto-rework countdown item; disposing the
 * request disposes that item, which stops its countdown timer.
 */
using WinClient.Model.Phone;
using static WinClient.Model.Notifier.Notification;

namespace WinClient.Model.Notifier
{
    public class CallCenterAutoReworkNotificationRequestInfo : NotificationRequestInfo
    {
        public CallCenterAutoReworkControlItem? CallCenterAutoReworkControlItem { get; set; }

        public override void Dispose()
        {
            if (CallCenterAutoReworkControlItem != null) CallCenterAutoReworkControlItem.Dispose();
        }

        /// <summary>
        /// Fixed item sort key for this request kind.
        /// </summary>
        public readonly string ItemSortId = "A";
    }
}
