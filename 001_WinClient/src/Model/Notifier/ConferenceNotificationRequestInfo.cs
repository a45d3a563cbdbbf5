/*
 * Notification request that carries a conference's ConferenceControlItem, with a fixed item sort
 * key.
 */
using WinClient.Model.Phone;

namespace WinClient.Model.Notifier
{
	public class ConferenceNotificationRequestInfo : NotificationRequestInfo
	{
		public ConferenceControlItem? ConferenceControlItem { get; set; }

		public readonly string ItemSortId = "A";
	}
}
