/*
 * Code-behind for the call notification templates, which handle button clicks on a call
 * notification. Each button's Tag holds its CallNotifierItem. Most buttons send a response
 * carrying one action and the request's CallControlItem back through the request's ClickHandler.
 * The DatevKlick button does not use that path: it passes the call and its notes straight to the
 * application's DatevController. While the notes box has focus, a shared IgnoreKeyPress flag is
 * set.
 */
using QUAROZO.Domain.Models.Others;
using System.Windows;
using WinClient.Model.Events;
using WinClient.Model.Notifier;
using static WinClient.Model.Notifier.NotificationResponseInfo;

namespace WinClient.View.Notifier
{
    public partial class CallItem : ResourceDictionary
    {
        /// <summary>Constructor public</summary>
        public CallItem()
        {
            // Loads the XAML dictionary, which connects the handlers below by name.
            InitializeComponent();
        }

        /// <summary>btnDatevKlick_Click</summary>
        private void btnDatevKlick_Click(object sender, AppButtonClickedEventArgs e)
        {
            // The cast requires an SVGButton whose Tag is a CallNotifierItem; a null Tag gives a
            // null item, which the null-conditional chain below tolerates.
            var item = (CallNotifierItem)((UserControls.SVGButton)sender).Tag;
            var requestInfo = item?.NotificationInfo as CallNotificationRequestInfo;
            // Missing notes become an empty string, so DatevKlick never receives null notes,
            // though the call argument can still be null.
            var datevNotes = requestInfo?.CallControlItem?.DatevNotes ?? string.Empty;
            ApplicationBaseX.Instance().DatevController?.DatevKlick(requestInfo?.CallControlItem?.Call, datevNotes);
        }

        private void datevNotes_GotFocus(object sender, RoutedEventArgs e)
        {
            // while the notes box has the focus, typed text neither drives the call nor the dial box
            ApplicationBaseX.Instance().IgnoreKeyPress = true;
        }

        private void datevNotes_LostFocus(object sender, RoutedEventArgs e)
        {
            // The flag lives on the shared application instance, so it must be cleared here or it
            // would stay set for the whole application after the notes box is left.
            ApplicationBaseX.Instance().IgnoreKeyPress = false;
        }

        /// <summary>
        /// The six action handlers differ only in the ResonseActions value they pass.
        /// </summary>
        private void btnPhoneOn_Click(object sender, AppButtonClickedEventArgs e)
        {
            var item = (CallNotifierItem)((UserControls.SVGButton)sender).Tag;
            HandleButtonClick(item, ResonseActions.PhoneOn);
        }

        private void btnPhoneOff_Click(object sender, AppButtonClickedEventArgs e)
        {
            var item = (CallNotifierItem)((UserControls.SVGButton)sender).Tag;
            HandleButtonClick(item, ResonseActions.PhoneOff);
        }

        private void btnHold_Click(object sender, AppButtonClickedEventArgs e)
        {
            var item = (CallNotifierItem)((UserControls.SVGButton)sender).Tag;
            HandleButtonClick(item, ResonseActions.Hold);
        }

        private void btnTransfer_Click(object sender, AppButtonClickedEventArgs e)
        {
            var item = (CallNotifierItem)((UserControls.SVGButton)sender).Tag;
            HandleButtonClick(item, ResonseActions.Transfer);
        }

        private void btnRecord_Click(object sender, AppButtonClickedEventArgs e)
        {
            var item = (CallNotifierItem)((UserControls.SVGButton)sender).Tag;
            HandleButtonClick(item, ResonseActions.Record);
        }

        private void btnCallback_Click(object sender, AppButtonClickedEventArgs e)
        {
            var item = (CallNotifierItem)((UserControls.SVGButton)sender).Tag;
            HandleButtonClick(item, ResonseActions.Callback);
        }

        /// <summary>
        /// The item must be non-null, and a request must carry a ClickHandler. Notification info of
        /// any other type sends nothing.
        /// </summary>
        private void HandleButtonClick(CallNotifierItem item, ResonseActions action)
        {
            var requestInfo = item.NotificationInfo as CallNotificationRequestInfo;
            requestInfo?.ClickHandler.Invoke(new CallNotificationResponseInfo { Action = action, CallControlItem = requestInfo.CallControlItem });
        }
    }
}
