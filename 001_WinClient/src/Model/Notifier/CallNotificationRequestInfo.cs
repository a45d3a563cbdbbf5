/*
 * Notification request that carries the announced call as a CallControlItem.
 */
using WinClient.Model.Phone;

namespace WinClient.Model.Notifier
{
	public class CallNotificationRequestInfo : NotificationRequestInfo
	{
		public CallControlItem? CallControlItem { get; set; }
	}
}
