/*
 * Base type for notification requests. It has an optional ClickHandler for the user's response and
 * an empty virtual Dispose that subclasses can override to release their own resources.
 */
using System;

namespace WinClient.Model.Notifier
{
    public class NotificationRequestInfo : IDisposable
    {
        public virtual void Dispose()
        {
            
        }

        public Notification.OnNotificationClickDelegate? ClickHandler { get; set; }
    }
}
