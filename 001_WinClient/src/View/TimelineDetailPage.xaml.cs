/*
 * Page showing the chat timeline for one contact. The constructor builds the view model and
 * subscribes to app-wide messaging events and the notification-click UI event. On Loaded, the page
 * marks the Verlauf button active, gives the embedded timelineChat a data provider for the
 * contact, and then initialises the chat. Unloaded removes the same subscriptions. Clicking a
 * notification window brings the main window forward and refocuses the compose area.
 */
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Others;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Language;
using QUAROZO.Utilities;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using WinClient.Model;
using WinClient.Model.Other;
using WinClient.UserControls;
using WinClient.ViewModel;

namespace WinClient.View
{
    /// <summary>
    /// Interaction logic for TimelineDetailPage.xaml
    /// </summary>
    public partial class TimelineDetailPage : UserControl
    {
        private readonly static LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private WinClient.Model.ApplicationBase _applicationBaseUI;
        private ApplicationBaseX _applicationBase;
        private QUAROZO.Domain.Models.Messaging.Kontakt _kontakt;
        public WinClient.ViewModel.TimelineDetailViewModel ViewModel { get; set; }

        public TimelineDetailPage(WinClient.Model.ApplicationBase applicationBase, QUAROZO.Domain.Models.Messaging.Kontakt kontakt)
        {
            this._applicationBaseUI = applicationBase;
            this._applicationBase = ApplicationBaseX.Instance();
            _kontakt = kontakt;
            this.ViewModel = new WinClient.ViewModel.TimelineDetailViewModel(this._applicationBaseUI, this, kontakt);

            _applicationBase.EVENTS.XmppTextMessage += OnTextMessage;
            _applicationBase.EVENTS.XmppSubscriptionRequest += OnSubscriptionRequest;
            // Each subscription made here is removed in UserControl_Unloaded, so the two sets must
            // be changed together.
            _applicationBaseUI.UIEVENTS.NotificationWindowClick += OnNotificationWindowClick;

            this.InitializeComponent();
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // MainButtonBar may be null, in which case this step is skipped.
            if (_applicationBaseUI.MainButtonBar != null)
            {
                _applicationBaseUI.MainButtonBar.ActiveButton = ActiveButtonType.Verlauf;
            }
            // Both calls are awaited one after the other, so InitChatAsync runs only once this
            // contact's provider is in place. Exceptions here surface on the dispatcher, not to
            // any caller.
            await timelineChat.ViewModel.SetTimeLineDataProviderAsync(new TimelineDetailDataProvider(_kontakt));
            await timelineChat.InitChatAsync();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _applicationBase.EVENTS.XmppTextMessage -= OnTextMessage;
            _applicationBase.EVENTS.XmppSubscriptionRequest -= OnSubscriptionRequest;
            _applicationBaseUI.UIEVENTS.NotificationWindowClick -= OnNotificationWindowClick;
        }

        private void OnTextMessage(object sender, QUAROZO.Domain.Models.Others.AppEvents.XmppTextMessageEventArgs args)
        {
        }

        private void OnSubscriptionRequest(object sender, QUAROZO.Domain.Models.Others.AppEvents.XmppSubscriptionRequestEventArgs args)
        {
        }

        public void OnNotificationWindowClick(object sender, UIEvents.NotificationWindowClickEventArgs args)
        {
            BringToFront();
        }

        public void BringToFront()
        {
            // The main window is raised first, and then the compose buttons are refreshed and
            // focused.
            Tools.Utilities.BringToFront(Switcher.mainWindow);
            timelineChat.UpdateComposeButtons();
            timelineChat.SetComposeFocus();
        }
    }
}
