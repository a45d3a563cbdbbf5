/*
 * Wraps one notification request together with the key used to sort it; disposing the item
 * disposes the wrapped request.
 */
using System;

namespace WinClient.Model.Notifier
{
    public class NotifierItem : IDisposable
    {
        public NotificationRequestInfo NotificationInfo { get; set; }

        public string? ItemSortId { get; set; }

        public void Dispose()
        {
            // NotificationInfo must be set before Dispose, or this throws NullReferenceException.
            NotificationInfo.Dispose();
        }
    }
}
