/*
 * Builds the notifier item that matches a request's runtime type. The type checks run in a fixed
 * order: call, conference, call center auto rework, text message and subscription. The first match
 * wins. Call items get their sort id from the call's CallId, while every other kind copies the
 * ItemSortId its request already carries. Any request type not listed, including the plain base
 * type, yields null, so callers must check the result.
 */
using System;

using QUAROZO.Domain.Services.Logging;

namespace WinClient.Model.Notifier
{
    public class NotifierItemFactory
    {
        public static NotifierItem? GetNotifierItem(NotificationRequestInfo notificationInfo)
        {
            if (notificationInfo is CallNotificationRequestInfo callNotificationInfo)
            {
                return new CallNotifierItem
                {
                    NotificationInfo = callNotificationInfo,
                    ItemSortId = Convert.ToString(callNotificationInfo.CallControlItem.CallId)
                };
            }

            if (notificationInfo is ConferenceNotificationRequestInfo conferenceNotificationInfo)
            {
                return new ConferenceNotifierItem
                {
                    NotificationInfo = conferenceNotificationInfo,
                    ItemSortId = conferenceNotificationInfo.ItemSortId
                };
            }

            if (notificationInfo is CallCenterAutoReworkNotificationRequestInfo callCenterAutoReworkNotificationInfo)
            {
                return new CallCenterAutoReworkNotifierItem
                {
                    NotificationInfo = callCenterAutoReworkNotificationInfo,
                    ItemSortId = callCenterAutoReworkNotificationInfo.ItemSortId
                };
            }

            if (notificationInfo is TextMessageNotificationRequestInfo textMessageNotificationInfo)
            {
                return new TextMessageNotifierItem
                {
                    NotificationInfo = textMessageNotificationInfo,
                    ItemSortId = textMessageNotificationInfo.ItemSortId
                };
            }

            if (notificationInfo is SubscriptionNotificationRequestInfo subscriptionNotificationInfo)
            {
                return new SubscriptionNotifierItem
                {
                    NotificationInfo = subscriptionNotificationInfo,
                    ItemSortId = subscriptionNotificationInfo.ItemSortId
                };
            }

            // Reached for the base type and for any request type without a branch above.
            return null;
        }
    }
}
