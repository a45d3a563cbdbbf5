/*
 * Notification response that carries the affected call as a CallControlItem.
 */
using WinClient.Model.Phone;

namespace WinClient.Model.Notifier
{
	public class CallNotificationResponseInfo : NotificationResponseInfo
	{
		public CallControlItem? CallControlItem { get; set; }
	}
}
