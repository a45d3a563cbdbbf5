/*
 * Notification response that carries the affected ConferenceControlItem.
 */
using WinClient.Model.Phone;

namespace WinClient.Model.Notifier
{
	public class ConferenceNotificationResponseInfo : NotificationResponseInfo
	{
		public ConferenceControlItem? ConferenceControlItem { get; set; }
	}
}
