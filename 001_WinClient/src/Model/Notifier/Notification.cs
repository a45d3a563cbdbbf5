/*
 * A static facade over ApplicationBase.NOTIFIER. Each public method logs a debug entry and then
 * runs its notifier call through the UI thread's Dispatcher.Invoke, which blocks the caller until
 * the call finishes. Every method except Remove first shows the notifier window if it is not
 * loaded yet. Adding, updating and removing therefore always run on the UI thread, in call order.
 */
using System;
using System.Reflection;

using QUAROZO.Domain.Services.Logging;

namespace WinClient.Model.Notifier
{
    public static class Notification
    {
        /// <summary>
        /// The logger is named after the declaring type, resolved once when the class initializes.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Signature of the callback a request's ClickHandler holds; it receives the user's
        /// response.
        /// </summary>
        public delegate void OnNotificationClickDelegate(NotificationResponseInfo info);

        public static void Notify(NotificationRequestInfo notificationInfo)
        {
            log.DebugEx(1, "");

            // Nicht Async, damit der Notificator zuverlässig angezeigt wird.
            App.Current.Dispatcher.Invoke(() =>
            {
                ShowWindow();
                App.Current?.ApplicationBase.NOTIFIER.AddNotification(notificationInfo);
            });
        }

        public static void Update(NotificationRequestInfo notificationInfo)
        {
            log.DebugEx(1, "");

            App.Current.Dispatcher.Invoke(() =>
            {
                ShowWindow();
                App.Current?.ApplicationBase.NOTIFIER.UpdateNotification(notificationInfo);
            });
        }

        public static void Update()
        {
            log.DebugEx(1, "");

            App.Current.Dispatcher.Invoke(() =>
            {
                ShowWindow();
                // The overload without arguments asks the notifier to refresh itself.
                App.Current?.ApplicationBase.NOTIFIER.Update();
            });
        }

        public static void Remove(object notificationInfo)
        {
            log.DebugEx(1, "");

            App.Current.Dispatcher.Invoke(() =>
            {
                // Unlike the other methods, removal never shows the window first.
                App.Current?.ApplicationBase.NOTIFIER.RemoveNotification(notificationInfo);
            });
        }

        public static void RemoveType(Type type)
        {
            log.DebugEx(1, "");

            App.Current.Dispatcher.Invoke(() =>
            {
                ShowWindow();
                App.Current?.ApplicationBase.NOTIFIER.RemoveNotificationsByType(type);
            });
        }

        private static void ShowWindow()
        {
            // A missing App.Current counts as not loaded; the Show call below then does nothing,
            // because of the null-conditional access.
            if (!(App.Current?.ApplicationBase.NOTIFIER.IsLoaded ?? false))
            {
                App.Current?.ApplicationBase.NOTIFIER.Show();
            }
        }
    }
}
