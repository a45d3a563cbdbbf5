/*
 * Turns incoming XMPP events into desktop notifications. The constructor subscribes to the shared
 * event hub for text messages and subscription requests. Each event raises a notification only
 * when the chat page is not showing or the application is not active. The click handlers act on
 * the chosen response, raise NotificationWindowClick on the UI events, then remove the matching
 * notification by its other party.
 */
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using System;
using System.Reflection;
using WinClient.Model.Other;
using WinClient.View;

namespace WinClient.Model.Notifier
{
    public class ChatNotificationHandler
	{
		private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ApplicationBaseX _applicationBase;
		private readonly ApplicationBase _applicationBaseUI;

		public ChatNotificationHandler(ApplicationBase applicationBaseUI)
        {
			_applicationBase = ApplicationBaseX.Instance();
			_applicationBaseUI = applicationBaseUI;
            _applicationBase.EVENTS.XmppTextMessage += OnTextMessage;
			_applicationBase.EVENTS.XmppSubscriptionRequest += OnSubscriptionRequest;
        }

		private void OnTextMessage(object? sender, AppEvents.XmppTextMessageEventArgs args)
        {
			log.Debug(args.TextMessage.OtherParty.Bare);

			// Only incoming messages that are not Sibling copies produce a notification.
			if (!args.TextMessage.Sibling && args.TextMessage.Direction == DirectionType.In)
            {
				// A notification is suppressed only when the chat page is current and the
				// application is active; either condition alone still notifies.
				if ((Switcher.mainWindow.CurrentPageType != typeof(ChatPage)) || !QUAROZO.Domain.Utilities.Utils.ApplicationIsActivated())
                {
					Notification.Notify(new TextMessageNotificationRequestInfo()
					{
						ClickHandler = OnTextMessageNotificationClick,
						OtherParty = args.TextMessage.OtherParty.Bare,
						Message = args.TextMessage.Text
					});
				}
			}
        }

		private void OnSubscriptionRequest(object? sender, AppEvents.XmppSubscriptionRequestEventArgs args)
		{
			log.Debug(args.SubscriptionRequestMessage.OtherParty.Bare);

			if ((Switcher.mainWindow.CurrentPageType != typeof(ChatPage)) || !QUAROZO.Domain.Utilities.Utils.ApplicationIsActivated())
			{
				Notification.Notify(new SubscriptionNotificationRequestInfo()
				{
					ClickHandler = OnSubscriptionNotificationClick,
					OtherParty = args.SubscriptionRequestMessage.OtherParty.Bare,
					Message = args.SubscriptionRequestMessage.Text
				});
			}
		}

		public async void OnTextMessageNotificationClick(NotificationResponseInfo info)
		{
			if (info is TextMessageNotificationResponseInfo textmessageNotificationResponseInfo)
			{
				if (textmessageNotificationResponseInfo.Action == NotificationResponseInfo.ResonseActions.OpenChat
					&& Switcher.mainWindow.CurrentPageType != typeof(ChatPage))
				{
					// Opens a chat with the sender unless the chat page is already current; if
					// CreateAsync yields a null task, the fallback makes Switch receive a null
					// page.
					Switcher.Switch(await (ChatPage.CreateAsync(_applicationBaseUI, new Jid(textmessageNotificationResponseInfo.OtherParty), "") ?? Task.FromResult<ChatPage>(null)));
				}
				_applicationBaseUI.UIEVENTS.RaiseNotificationWindowClick(new UIEvents.NotificationWindowClickEventArgs(info));

				// A fresh request with only OtherParty set identifies which notification to
				// remove.
				Notification.Remove(new TextMessageNotificationRequestInfo()
				{
					OtherParty = textmessageNotificationResponseInfo.OtherParty
				});
			}
		}

		public async void OnSubscriptionNotificationClick(NotificationResponseInfo info)
		{
			if (info is SubscriptionNotificationResponseInfo subscriptionNotificationResponseInfo)
			{
				// Yes accepts and No declines the subscription. Any other action acknowledges
				// nothing, but the click event is still raised and the notification is still
				// removed.
				if (subscriptionNotificationResponseInfo.Action == NotificationResponseInfo.ResonseActions.SubscriptionYes)
				{
					await _applicationBase.XMPPInterface.AckSubscriptionRequestAsync(new Jid(subscriptionNotificationResponseInfo.OtherParty), true);
				}
				else if (subscriptionNotificationResponseInfo.Action == NotificationResponseInfo.ResonseActions.SubscriptionNo)
				{
					await _applicationBase.XMPPInterface.AckSubscriptionRequestAsync(new Jid(subscriptionNotificationResponseInfo.OtherParty), false);
				}
				_applicationBaseUI.UIEVENTS.RaiseNotificationWindowClick(new UIEvents.NotificationWindowClickEventArgs(info));

				Notification.Remove(new SubscriptionNotificationRequestInfo()
				{
					OtherParty = subscriptionNotificationResponseInfo.OtherParty
				});
			}
		}
	}
}
