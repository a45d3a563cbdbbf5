/*
 * Keeps the notifier window's list of notification items in an observable collection and exposes
 * it through that collection's default view, sorted. Callers add notifications, but a text message
 * from a party that already has a text-message item only raises that item's unread count. Callers
 * remove notifications by call id, by request info or by item type, and each removal reports
 * whether the list is now empty. Call items start a background contact reverse lookup whose
 * callback fills in the call's contacts. One conference item is kept alongside the others: it is
 * created after an item is added, takes over calls that become conference calls in Update, and is
 * dropped once it holds no calls.
 */
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Data;
using WinClient.Model;
using WinClient.Model.Notifier;
using WinClient.Model.Phone;

namespace WinClient.ViewModel
{

    public class NotifierViewModel
    {
        private static readonly QUAROZO.Domain.Services.Logging.LoggerService log = QUAROZO.Domain.Services.Logging.LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ApplicationBase _applicationBase = null;

        /// <summary>
        /// Sorted view for the UI. It follows _itemsRaw through the collection's change
        /// notifications, so code changes the raw collection and never the view.
        /// </summary>
        private CollectionView _items = null;
        public System.Windows.Data.CollectionView Items { get => _items; }
        /// <summary>
        /// Backing list for Items. Every add and remove in this class happens while
        /// s_itemCollectionMutex is held.
        /// </summary>
        private ObservableCollection<NotifierItem> _itemsRaw = new ObservableCollection<NotifierItem>();

        /// <summary>
        /// Count 1 and maximum 1, so it works as a lock around _itemsRaw. Because it is static, all
        /// instances wait on the same lock. It is not reentrant: a thread that holds it and calls
        /// Wait again blocks. For that reason InternalRemoveItem and the conference helpers never
        /// take it, and ShowConferenceItem runs only after AddItem has released it.
        /// </summary>
        private static readonly SemaphoreSlim s_itemCollectionMutex = new SemaphoreSlim(1, 1);

        public NotifierViewModel(ApplicationBase applicationBase)
        {
            _applicationBase = applicationBase;

            // For an ObservableCollection, GetDefaultView returns a ListCollectionView, which
            // derives from CollectionView, so the cast holds.
            _items = (CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(_itemsRaw);
            SetItemsViewSort();
        }

        private void SetItemsViewSort()
        {
            if (_items != null)
            {
                // Clearing first keeps repeated calls from stacking duplicate sort descriptions.
                _items.SortDescriptions.Clear();
                // Items sort by GroupSortId ascending, then ItemSortId descending within a group.
                // For example, items with (group, item) keys (1,5), (2,9) and (1,7) show as (1,7),
                // (1,5), (2,9).
                _items.SortDescriptions.Add(new System.ComponentModel.SortDescription("GroupSortId", System.ComponentModel.ListSortDirection.Ascending));
                _items.SortDescriptions.Add(new System.ComponentModel.SortDescription("ItemSortId", System.ComponentModel.ListSortDirection.Descending));
            }
        }

        public void RefreshItems()
        {
            // Refresh re-applies the sort to the current items. Holding the semaphore keeps adds
            // and removes from running during the rebuild.
            s_itemCollectionMutex.Wait();
            _items.Refresh();
            s_itemCollectionMutex.Release();
        }

        public string Headertext => Utils.WhitelabelProductname;

        public void AddItem(NotificationRequestInfo notificationInfo)
        {
            // don't add text message notifier items multiple times

            if (notificationInfo is TextMessageNotificationRequestInfo)
            {
                // The scan runs under the semaphore so no other add or remove changes _itemsRaw
                // while it is enumerated.
                s_itemCollectionMutex.Wait();

                try
                {
                    foreach (NotifierItem notifierItem in _itemsRaw)
                    {
                        TextMessageNotifierItem textMessageNotifierItem = notifierItem as TextMessageNotifierItem;

                        if (textMessageNotifierItem != null && ((TextMessageNotificationRequestInfo)notificationInfo).OtherParty == ((TextMessageNotificationRequestInfo)textMessageNotifierItem.NotificationInfo).OtherParty)
                        {
                            textMessageNotifierItem.UnreadMessageCount++;

                            // A text message raises the unread count of the text-message item
                            // with the same OtherParty, so at most one such item per OtherParty
                            // is added this way. The finally block still releases
                            // the semaphore on this return.
                            return;
                        }
                    }
                }
                finally
                {
                    s_itemCollectionMutex.Release();
                }
            }

            // add the notifier item
            NotifierItem notificationItem = NotifierItemFactory.GetNotifierItem(notificationInfo);

            // When the factory returns null, nothing is added and no conference item is created
            // for this notification.
            if (notificationItem != null)
            {
                // try reverse lookup if we have a call notification
                CallNotificationRequestInfo callNotificationRequestInfo = notificationInfo as CallNotificationRequestInfo;

                if (callNotificationRequestInfo != null)
                {
                    // The request info is the user data passed back to
                    // NumberReverseLookupCallback, which casts it to reach the call. The lookup
                    // starts before the item is added to the list.
                    ContactRepository.Instance().FindForNumberInBackground(callNotificationRequestInfo.CallControlItem.RemotePartyNumber, callNotificationRequestInfo, NumberReverseLookupCallback);
                }

                // add the item
                s_itemCollectionMutex.Wait();
                // The semaphore is released before ShowConferenceItem, because that method takes
                // it itself and a second Wait on this thread would block.
                _itemsRaw.Add(notificationItem);
                s_itemCollectionMutex.Release();

                // show conference item
                ShowConferenceItem(notificationInfo);
            }
        }

        // returns true if there are no more notification items left
        public bool RemoveItem(object itemInfo)
        {
            // The key decides the match. An int is a call id compared against call items, and a
            // text-message or subscription request info matches an item of the same kind with the
            // same OtherParty. Any other key removes nothing but still runs the conference steps
            // below. Only the first match is removed.
            s_itemCollectionMutex.Wait();

            try
            {
                foreach (NotifierItem notifierItem in _itemsRaw)
                {
                    if (itemInfo is int)
                    {
                        int callId = (int)itemInfo;

                        CallNotifierItem callNotifierItem = notifierItem as CallNotifierItem;

                        if (callNotifierItem != null && callId == ((CallNotificationRequestInfo)callNotifierItem.NotificationInfo).CallControlItem.CallId)
                        {
                            InternalRemoveItem(notifierItem);
                            // Breaking right after the removal matters, because continuing the
                            // foreach over a collection that just changed would throw.
                            break;
                        }
                    }
                    else if (itemInfo is TextMessageNotificationRequestInfo)
                    {
                        TextMessageNotificationRequestInfo textMessageNotificationRequestInfo = itemInfo as TextMessageNotificationRequestInfo;

                        TextMessageNotifierItem textMessageNotificationItem = notifierItem as TextMessageNotifierItem;

                        if (textMessageNotificationItem != null && textMessageNotificationRequestInfo.OtherParty == ((TextMessageNotificationRequestInfo)textMessageNotificationItem.NotificationInfo).OtherParty)
                        {
                            InternalRemoveItem(notifierItem);
                            break;
                        }
                    }
                    else if (itemInfo is SubscriptionNotificationRequestInfo)
                    {
                        SubscriptionNotificationRequestInfo subscriptionNotificationRequestInfo = itemInfo as SubscriptionNotificationRequestInfo;

                        SubscriptionNotifierItem subscriptionNotificationItem = notifierItem as SubscriptionNotifierItem;

                        if (subscriptionNotificationItem != null && subscriptionNotificationRequestInfo.OtherParty == ((SubscriptionNotificationRequestInfo)subscriptionNotificationItem.NotificationInfo).OtherParty)
                        {
                            InternalRemoveItem(notifierItem);
                            break;
                        }
                    }
                }

                // remove from conference if it was a call
                if (itemInfo is int)
                {
                    // A call id also drops that call from the conference's call list.
                    // TryRemoveConferenceItem can then remove the conference item once its last
                    // call is gone.
                    int callId = (int)itemInfo;

                    RemoveItemFromConference(callId);
                }

                // update conference
                UpdateConferenceItem();

                // remove conference item
                TryRemoveConferenceItem();

                // Example: the list holds one call item and a conference item with no calls.
                // Removing the call by its id leaves the conference's call list empty,
                // TryRemoveConferenceItem removes the conference item, and this returns true.
                return _itemsRaw.Count == 0;
            }
            finally
            {
                s_itemCollectionMutex.Release();
            }
        }
        
        public void Update()
        {
            // put item to conference
            s_itemCollectionMutex.Wait();

            List<CallNotifierItem> conferenceItems = new List<CallNotifierItem>();

            // ToList takes a snapshot of the call items before the lazy Select, so this
            // enumeration reads the snapshot rather than _itemsRaw.
            IEnumerable<CallNotifierItem> callNotifierItems = _itemsRaw.Where((item) => { return item is CallNotifierItem; }).ToList().Select((item) => { return item as CallNotifierItem; });

            foreach (CallNotifierItem notifierItem in callNotifierItems)
            {
                CallControlItem callControlItem = ((CallNotificationRequestInfo)notifierItem.NotificationInfo).CallControlItem;

                // The IsConferenceCall change notification is raised on every call item, whether
                // or not the call is moved below, so bound views re-read the flag.
                callControlItem.OnPropertyChanged("IsConferenceCall");

                // conference item
                if (callControlItem.IsConferenceCall)
                {
                    conferenceItems.Add((CallNotifierItem)notifierItem);
                }
            }

            // get conference notifier item
            ConferenceNotifierItem conferenceNotifierItem = (ConferenceNotifierItem)_itemsRaw.FirstOrDefault((item) => { return item is ConferenceNotifierItem; });

            // Without a conference item no call is moved, even when conference calls were found.
            if (conferenceNotifierItem != null)
            {
                ConferenceControlItem conferenceControlItem = ((ConferenceNotificationRequestInfo)conferenceNotifierItem.NotificationInfo).ConferenceControlItem;

                // Each conference call is added to the conference and then taken out of the list.
                // The loop walks conferenceItems, not _itemsRaw, so removing inside it is allowed.
                foreach (CallNotifierItem conferenceItem in conferenceItems)
                {
                    // put call to conference
                    conferenceControlItem.AddItem(conferenceItem);

                    // remove from view
                    InternalRemoveItem(conferenceItem);
                }
            }

            s_itemCollectionMutex.Release();

            // Runs after the semaphore is released. This method does not take the semaphore, so
            // calling it while still holding the lock would also work.
            UpdateConferenceItem();
        }

        public bool RemoveItemsByType(Type type)
        {
            s_itemCollectionMutex.Wait();

            try
            { 
                List<NotifierItem> notifierItems = new List<NotifierItem>();

                foreach (NotifierItem notifierItem in _itemsRaw)
                {
                    if (notifierItem.GetType() == type)
                    {
                        notifierItems.Add(notifierItem);
                    }
                }

                foreach (NotifierItem notifierItem in notifierItems)
                {
                    InternalRemoveItem(notifierItem);
                }

                TryRemoveConferenceItem();

                return _itemsRaw.Count == 0;
            }
            finally
            {
                s_itemCollectionMutex.Release();
            }
        }

        public void NumberReverseLookupCallback(object userData, List<ContactNextGeneration> contacts)
        {
            // Null user data is ignored. Any other value must be the CallNotificationRequestInfo
            // that AddItem passed, or the cast throws.
            if (userData != null)
            {
                CallNotificationRequestInfo callNotificationRequestInfo = (CallNotificationRequestInfo)userData;
                
                // The name is reset to the remote party's name before the looked-up contacts are
                // handed to SetContacts.
                callNotificationRequestInfo.CallControlItem.Name = callNotificationRequestInfo.CallControlItem.RemotePartyName;

                callNotificationRequestInfo.CallControlItem.SetContacts(contacts);
            }
        }

        public void UpdateItem(NotificationRequestInfo notificationInfo)
        {
            foreach (NotifierItem notifierItem in _itemsRaw)
            {
                CallNotificationRequestInfo callNotificationRequestInfo = notificationInfo as CallNotificationRequestInfo;
                if (callNotificationRequestInfo != null)
                {
                    CallNotifierItem callNotifierItem = notifierItem as CallNotifierItem;

                    if (callNotifierItem != null)
                    {
                        int callId = callNotificationRequestInfo.CallControlItem.CallId;
                        int callId2 = ((CallNotificationRequestInfo)callNotifierItem.NotificationInfo).CallControlItem.CallId;
                    }
                }
            }
        }

        // adds conference notifier item to the list if it is neccessary
        private void ShowConferenceItem(NotificationRequestInfo notificationInfo)
        {
            // Counted without the semaphore, since AddItem calls this after releasing it; only the
            // add below takes the semaphore. The new item reuses the triggering notification's
            // click handler and starts with an empty ConferenceControlItem. So the first added
            // item of any kind brings a conference item with it.
            int conferenceNotifierItemsCount = _itemsRaw.Count((item) => { return item is ConferenceNotifierItem; });

            if (conferenceNotifierItemsCount == 0)
            {
                NotifierItem conferenceNotificationItem = NotifierItemFactory.GetNotifierItem(new ConferenceNotificationRequestInfo() { ClickHandler = notificationInfo.ClickHandler, ConferenceControlItem = new ConferenceControlItem() });

                if (conferenceNotificationItem != null)
                {
                    s_itemCollectionMutex.Wait();
                    _itemsRaw.Add(conferenceNotificationItem);
                    s_itemCollectionMutex.Release();
                }
            }
        }

        // removes the conference notifier item if it is unnecessary
        private void TryRemoveConferenceItem()
        {
            // Its callers, RemoveItem and RemoveItemsByType, already hold the semaphore. A
            // conference item that still holds calls stays even when nothing else is left, so
            // those callers then return false.
            int conferenceNotifierItemsCount = _itemsRaw.Count((item) => { return item is ConferenceNotifierItem; });

            if (conferenceNotifierItemsCount > 0)
            {
                NotifierItem conferenceNotifierItem = (ConferenceNotifierItem)_itemsRaw.FirstOrDefault((item) => { return item is ConferenceNotifierItem; });

                if (conferenceNotifierItem != null)
                {
                    if (((ConferenceNotificationRequestInfo)((ConferenceNotifierItem)conferenceNotifierItem).NotificationInfo).ConferenceControlItem.Items.Count == 0)
                    {
                        InternalRemoveItem(conferenceNotifierItem);
                    }
                }
            }
        }

        // updates the conference item
        private void UpdateConferenceItem()
        {
            // Bindings re-read IsConferencePossible and IsConferenceActive after calls were moved
            // or removed. Nothing happens when the list holds no conference item.
            ConferenceNotifierItem conferenceNotifierItem = (ConferenceNotifierItem)_itemsRaw.FirstOrDefault((item) => { return item is ConferenceNotifierItem; });

            if (conferenceNotifierItem != null)
            {
                ((ConferenceNotificationRequestInfo)conferenceNotifierItem.NotificationInfo).ConferenceControlItem.OnPropertyChanged("IsConferencePossible");
                ((ConferenceNotificationRequestInfo)conferenceNotifierItem.NotificationInfo).ConferenceControlItem.OnPropertyChanged("IsConferenceActive");
            }
        }

        private void RemoveItemFromConference(int callId)
        {
            // Without a conference item there is no conference list to clean, so the call id is
            // ignored.
            ConferenceControlItem conferenceControlItem = GetConferenceControlItem();

            if (conferenceControlItem != null)
            {
                conferenceControlItem.RemoveItem(callId);
            }
        }

        // conference notifier item contains conference control item that contains all the calls to conference
        private ConferenceControlItem GetConferenceControlItem()
        {
            // Returns null when the list holds no conference item.
            ConferenceNotifierItem conferenceNotifierItem = (ConferenceNotifierItem)_itemsRaw.FirstOrDefault((item) => { return item is ConferenceNotifierItem; });

            if (conferenceNotifierItem != null)
            {
                return ((ConferenceNotificationRequestInfo)conferenceNotifierItem.NotificationInfo)?.ConferenceControlItem;
            }

            return null;
        }

        private void InternalRemoveItem(NotifierItem notifierItem)
        {
            // The item is disposed before it is removed, so it is already disposed when the
            // collection's change notification reaches the view. Every caller holds the semaphore,
            // so this method does not take it.
            notifierItem.Dispose();

            _itemsRaw.Remove(notifierItem);
        }
    }
}
