/*
 * Holds UI-level events such as the notification window click, which the chat notification
 * handlers raise after acting on a click.
 */
using System;
using WinClient.Model.Notifier;

namespace WinClient.Model.Other
{
	public class UIEvents
	{
		public event NotificationWindowClickEventHandler? NotificationWindowClick;
		
		public class NotificationWindowClickEventArgs : EventArgs
		{
			public NotificationWindowClickEventArgs(NotificationResponseInfo notificationResponseInfo)
			{
				NotificationResponseInfo = notificationResponseInfo;
			}

			public NotificationResponseInfo? NotificationResponseInfo { get; set; }
		}

		public delegate void NotificationWindowClickEventHandler(object? sender, NotificationWindowClickEventArgs e);

		/// <summary>
		/// Sends this UIEvents instance as the sender; does nothing when no handler is attached.
		/// </summary>
		public virtual void RaiseNotificationWindowClick(NotificationWindowClickEventArgs e)
		{
			NotificationWindowClick?.Invoke(this, e);
		}
	}
}
