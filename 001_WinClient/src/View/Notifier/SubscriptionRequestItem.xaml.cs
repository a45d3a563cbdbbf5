/*
 * Code-behind for subscription-request notifications. Each button's Border Tag holds the item. A
 * Yes or No answer is sent to the request's ClickHandler together with the request's OtherParty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinClient.Model.Notifier;

namespace WinClient.View.Notifier
{
    public partial class SubscriptionRequestItem : ResourceDictionary
    {
        /// <summary>Constructor public</summary>
        public SubscriptionRequestItem()
        {
            InitializeComponent();
        }

        private void btnYes_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag of the clicked Border must be a SubscriptionNotifierItem, and it must not be
            // null.
            var item = (SubscriptionNotifierItem)((Border)sender).Tag;
            var requestInfo = item.NotificationInfo as SubscriptionNotificationRequestInfo;
            // OtherParty is copied into the answer so the handler knows which party's request was
            // answered.
            requestInfo?.ClickHandler.Invoke(new SubscriptionNotificationResponseInfo { Action = NotificationResponseInfo.ResonseActions.SubscriptionYes, OtherParty = requestInfo.OtherParty });
        }

        private void btnNo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var item = (SubscriptionNotifierItem)((Border)sender).Tag;
            var requestInfo = item.NotificationInfo as SubscriptionNotificationRequestInfo;
            requestInfo?.ClickHandler.Invoke(new SubscriptionNotificationResponseInfo { Action = NotificationResponseInfo.ResonseActions.SubscriptionNo, OtherParty = requestInfo.OtherParty });
        }
    }
}
