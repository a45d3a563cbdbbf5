/*
 * Code-behind for a notifier item template whose stop button sends a stop-auto-rework response to
 * the notification's click handler.
 */
using System.Windows;
using System.Windows.Controls;
using WinClient.Model.Events;
using WinClient.Model.Notifier;


namespace WinClient.View.Notifier
{
    /// <summary>
    /// Interaktionslogik für CallCenterAutoReworkItem.xaml
    /// </summary>
    public partial class CallCenterAutoReworkItem : ResourceDictionary
    {
        public CallCenterAutoReworkItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The button's Tag carries the notifier item, and the response goes to that item's own
        /// ClickHandler, so each displayed item answers only for itself.
        /// </summary>
        private void btnStopRework_Click(object sender, AppButtonClickedEventArgs e)
        {
            ((CallCenterAutoReworkNotifierItem)((FrameworkElement)sender).Tag).NotificationInfo.ClickHandler(new CallCenterAutoReworkNotificationResponseInfo() { Action = NotificationResponseInfo.ResonseActions.StopCallCenterAutoRework });
        }
    }
}
