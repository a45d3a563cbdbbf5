/*
 * Code-behind for text-message notifications. Clicking the chat button sends an OpenChat response
 * with the message's OtherParty to the request's ClickHandler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinClient.Model.Notifier;

namespace WinClient.View.Notifier
{
    public partial class TextMessageItem : ResourceDictionary
    {
        /// <summary>Constructor public</summary>
        public TextMessageItem()
        {
            InitializeComponent();
        }

        private void btnOpenChat_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var item = (TextMessageNotifierItem)((Border)sender).Tag;
            // Info that is not a TextMessageNotificationRequestInfo sends nothing.
            var requestInfo = item.NotificationInfo as TextMessageNotificationRequestInfo;
            requestInfo?.ClickHandler.Invoke(new TextMessageNotificationResponseInfo { Action = NotificationResponseInfo.ResonseActions.OpenChat, OtherParty = requestInfo.OtherParty });
        }
    }
}
