/*
 * Drives the chat timeline of one contact. Timeline items live in a hash set guarded by a static
 * lock and are shown through a collection view that sorts by SentTime and filters by the chosen
 * filter type. ShowChatAsync, serialized by a second static lock, clears the set, fetches items
 * from the data provider, adds the newest twenty and keeps older ones for LoadNextChunkOfMessages.
 * Connection, presence and status events update compose, secure-communication and presence state,
 * mostly through the UI dispatcher. Changes to the set are followed by RefreshTimeline, which
 * re-runs the filter and starts read-flag handling for items that pass.
 */
using Newtonsoft.Json;
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Others.Exceptions;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Logging.Interfaces;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Domain.Services.Messaging.Interfaces;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using WinClient.Model;
using WinClient.Tools;
using WinClient.UserControls;
using WinClient.View;

namespace WinClient.ViewModel
{
    public class TimelineChatViewModel : INotifyPropertyChanged, IDisposable
    {
        #region private fields

        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Control used to build formatted text, announce the shown chat and scroll; it is set by
        /// the constructor.
        /// </summary>
        public TimelineChat? _userControl;
        private readonly ApplicationBaseX _applicationBase;
        private CollectionView? _items;
        /// <summary>
        /// Backing store of the view. Being a HashSet, adding an item equal to one already present
        /// changes nothing, and display order comes only from the view's SentTime sort; guard
        /// access with _timelineItemCollectionMutex.
        /// </summary>
        private HashSet<TimelineItem> _itemsRaw = new HashSet<TimelineItem>();
        private ITimelineDataProvider? _timelineDataProvider;
        private TimelineItem.FilterType _filter;

        /// <summary>
        /// Both semaphores are static, so all instances of this view model share them, and a chat
        /// load or collection change in one instance waits for the others. Neither is reentrant:
        /// waiting on one while already holding it deadlocks.
        /// </summary>
        private static readonly SemaphoreSlim _displayChatMutex = new(1, 1);
        private static readonly SemaphoreSlim _timelineItemCollectionMutex = new(1, 1);

        private bool _enabled;
        private bool _canCompose;
        private bool _isRecording;
        private TimeSpan _recordTimer;

        private bool _secureCommunication;
        private bool _canSecure;

        /// <summary>
        /// Older items of the current chat not yet in the view, newest first as
        /// DisplayChatMessagesAsync sorted them; LoadNextChunkOfMessages moves them over twenty at
        /// a time.
        /// </summary>
        private readonly List<TimelineItem> _delayLoadItems = new List<TimelineItem>();

        public CollectionView? Items => _items;

        public ITimelineDataProvider? TimelineDataProvider
        {
            get
            {
                return _timelineDataProvider;
            }
            private set
            {
                _timelineDataProvider = value;
                OnPropertyChanged("TimelineDataProvider");
            }
        }

        private PresenceInfo? _presenceInfo;

        public TimelineItem.FilterType Filter
        {
            get => _filter;
            set
            {
                // The value is also stored on the application base, FilterText is re-raised, and
                // the refresh makes the view's predicate run against the new value.
                _filter = value;
                _applicationBase.AktuellerVerlaufFilter = _filter;
                OnPropertyChanged("Filter");
                OnPropertyChanged("FilterText");

                RefreshTimeline();
            }
        }

        public string FilterText
        {
            get
            {
                // Localized label of the current filter; a value outside the four handled cases
                // gives an empty string.
                switch (_filter)
                {
                    case TimelineItem.FilterType.All:
                        return Localization.GetString("Verlauf_Filter_All");

                    case TimelineItem.FilterType.AllCalls:
                        return Localization.GetString("Verlauf_Filter_AllCalls");

                    case TimelineItem.FilterType.MissedCalls:
                        return Localization.GetString("Verlauf_Filter_MissedCalls");

                    case TimelineItem.FilterType.Chats:
                        return Localization.GetString("Verlauf_Filter_Chats");

                    default:
                        return string.Empty;
                }
            }
        }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        public bool CanCompose
        {
            get => _canCompose;
            set
            {
                // A true value only sticks while XMPP is connected; while disconnected the setter
                // stores false whatever it is given, so OnXmppConnected has to set it again later.
                if (!_applicationBase.XmppConnected)
                {
                    _canCompose = false;
                }
                else
                {
                    _canCompose = value;
                }

                OnPropertyChanged("CanCompose");
            }
        }

        public bool IsRecording
        {
            get => _isRecording;
            set
            {
                _isRecording = value;
                OnPropertyChanged("IsRecording");
            }
        }

        public TimeSpan RecordTimer
        {
            get => _recordTimer;
            set
            {
                _recordTimer = value;
                OnPropertyChanged("RecordTimer");
            }
        }

        #endregion private fields

        #region init

        public TimelineChatViewModel(ApplicationBaseX applicationBase, TimelineChat userControl)
        {
            _applicationBase = applicationBase;
            _userControl = userControl;
            
            // The default view wraps the hash set directly and does not see adds or removes by
            // itself, which is why every change to the set is followed by RefreshTimeline.
            _items = (CollectionView)CollectionViewSource.GetDefaultView(_itemsRaw);
            _items.Filter = TimelineFilter;

            // The filter is assigned before the sort, and SetMessagesViewSort ends with a refresh,
            // so the first display already applies both.
            SetMessagesViewSort();

         
            // Dispose detaches the two connection handlers subscribed here.
            _applicationBase.EVENTS.XmppDisconnected += OnXmppDisconnected;
            _applicationBase.EVENTS.XmppConnected += OnXmppConnected;
            _applicationBase.EVENTS.ContactRepositoryChanged += OnContactRepositoryChanged;
            _applicationBase.EVENTS.XmppPresenceNotification += OnPresenceNotification;
            _applicationBase.EVENTS.PEPStatusChanged += OnPEPStatusChanged;

            _applicationBase.EVENTS.CalllistUpdate += OnCalllistUpdate;
        }

        public async Task InitAsync()
        {
            // Does nothing until a data provider is set. With a current contact it loads that chat
            // without reloading and then fetches its presence info; without one it only empties
            // the timeline.
            if (TimelineDataProvider != null)
            {
                Kontakt? contact = TimelineDataProvider?.GetCurrentContact();
                if (contact != null)
                {
                    await ShowChatAsync(contact.Jid, false);
                    PresenceInfo = await PEPStatusHandler.Instance().GetPresenceInfoAsync(contact.Jid);
                }
                else
                {
                    log.Debug("Contact object == null. Clear timeline");

                    await _timelineItemCollectionMutex.WaitAsync();
                    _itemsRaw.Clear();
                    _timelineItemCollectionMutex.Release();

                    RefreshTimeline();
                }
            }
        }

        #endregion init

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler? PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged

        #region Calllist

        private void OnCalllistUpdate(object? sender, EventArgs args) //Anrufliste aktualisiert
        {
        }
        #endregion Calllist

        #region PEP

        private void OnPEPStatusChanged(Jid? from, string? message, int state, bool onPhone)
        {
            Kontakt? c = TimelineDataProvider?.GetCurrentContact();
            if (c == null)
            {
                return;
            }

            // Only status updates about the current contact, compared by bare JID, are handled;
            // null or invalid senders are ignored.
            if (from != null && from.IsValid())
            {
                // Invoke runs the update synchronously on the UI thread, where the bound
                // properties are changed.
                if (c.Jid?.Bare == from.Bare)
                {
                    (Application.Current).Dispatcher.Invoke(new Action(() =>
                    {
                        // With no presence info yet, a new object is built through the setter,
                        // which raises both notifications, for any state. An existing object is
                        // updated in place only when state is neither 4 nor 5, and the
                        // notifications are raised by hand because writing its fields does not go
                        // through the setter.
                        if (PresenceInfo == null)
                        {
                            PresenceInfo = new PresenceInfo()
                            {
                                Jid = from.Bare,
                                State = state,
                                Statemessage = string.IsNullOrWhiteSpace(message) ? PEPStatusHandler.GetStateMessageDefault(state) : message,
                                ValidUntil = 0
                            };
                        }
                        else
                        if (state != 4 && state != 5)
                        {
                            _presenceInfo.State = state;
                            _presenceInfo.Statemessage = string.IsNullOrWhiteSpace(message) ? PEPStatusHandler.GetStateMessageDefault(state) : message;
                            _presenceInfo.Jid = from.Bare;
                            _presenceInfo.ValidUntil = 0;
                            OnPropertyChanged("PresenceInfo");
                            OnPropertyChanged("PresenceMessage");
                        }
                    }));
                }
            }
        }

        #endregion PEP

        #region contact

        private void OnContactRepositoryChanged(object? sender, EventArgs e)
        {
            // Only re-raises notifications so bindings re-read the name text and Contact from the
            // data provider.
            OnPropertyChanged("AktuellerKontaktInfo");
            OnPropertyChanged("Contact");
        }

        /// <summary>
        /// Eventhandler zum Empfang von Presence-Informationen
        /// </summary>
        private void OnPresenceNotification(object? sender,
            AppEvents.XmppPresenceNotificationEventArgs e)
        {
            Kontakt? kontakt = TimelineDataProvider?.GetCurrentContact();
            if (kontakt == null)
            {
                return;
            }

            // Only presence from the current contact's bare JID triggers a recheck of whether the
            // chat can be secured.
            if (e.From.Bare == kontakt.Jid?.Bare)
            {
                // The async lambda becomes an async void Action, so Invoke returns at its first
                // await and the rest of the update resumes on the dispatcher.
                Application.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    await UpdateSecureCommunicationAsync(kontakt.Jid);
                }));
            }
        }
        #endregion contact

        #region secure communication

        public bool SecureCommunication
        {
            get => _secureCommunication;
            set
            {
                _secureCommunication = value;
                OnPropertyChanged("SecureCommunication");
            }
        }

        public bool CanSecure
        {
            get => _canSecure;
            set
            {
                _canSecure = value;
                OnPropertyChanged("CanSecure");
            }
        }

        #endregion secure communication

        #region Private Methods

        /// <summary>
        /// Aktuellen Kontakt-Infotext aktualisieren
        /// </summary>
        public string AktuellerKontaktInfo
        {
            get
            {
                // Empty without a current contact or contact info. Otherwise the formatted first
                // and last name; if that is empty the text is AdditionalInfo alone, else a name N
                // with AdditionalInfo A gives "N (A)".
                string name = string.Empty;

                Kontakt? contact = TimelineDataProvider?.GetCurrentContact();
                if (contact != null && contact.ContactInfo != null)
                {
                    ContactNextGeneration ci = contact.ContactInfo;
                    name = Formatter.FormatFirstLastNameWithSpace(ci?.Firstname, ci?.Lastname);
                    if (string.IsNullOrEmpty(name))
                    {
                        name = ci.AdditionalInfo;
                    }
                    else
                    {
                        name += " (" + ci.AdditionalInfo + ")";
                    }
                }

                return name;
            }
        }

        public PresenceInfo? PresenceInfo
        {
            get
            {
                return _presenceInfo;
            }
            set
            {
                _presenceInfo = value;
                OnPropertyChanged("PresenceInfo");
                OnPropertyChanged("PresenceMessage");
            }
        }

        public string? PresenceMessage
        {
            get
            {
                // Read from the current contact, not from the PresenceInfo field, so bindings see
                // a new value only when this notification is raised.
                Kontakt? c = TimelineDataProvider?.GetCurrentContact();
                if (c != null)
                {
                    return c.PresenceMessage;
                }

                return string.Empty;
            }
        }

        public Kontakt Contact
        {
            get
            {
                // Never null for bindings: with no current contact a new empty Kontakt is returned
                // on each read.
                Kontakt? c = TimelineDataProvider?.GetCurrentContact();
                if (c != null)
                {
                    return c;
                }
                else
                {
                    return new Kontakt();
                }
            }
        }

        private bool _isNotComposing;

        public bool IsNotComposing
        {
            get => _isNotComposing;
            set
            {
                _isNotComposing = value;
                OnPropertyChanged("IsNotComposing");
            }
        }

        private bool _isComposing;

        public bool IsComposing
        {
            get => _isComposing;
            set
            {
                _isComposing = value;
                OnPropertyChanged("IsComposing");
            }
        }

        #endregion Private Methods

        #region Public Methods

        public async Task SetTimeLineDataProviderAsync(ITimelineDataProvider timelineDataProvider)
        {
            // Setting the provider raises its notification; security state and contact texts are
            // refreshed only when the provider has a current contact, otherwise the method returns
            // right after.
            TimelineDataProvider = timelineDataProvider;

            Kontakt? kontakt = TimelineDataProvider?.GetCurrentContact();
            if (kontakt == null)
            {
                return;
            }

            await UpdateSecureCommunicationAsync(kontakt.Jid);

            OnPropertyChanged("AktuellerKontaktInfo");
            OnPropertyChanged("Contact");
            OnPropertyChanged("PresenceMessage");
        }

        /// <summary>
        /// Sortierung festlegen
        /// </summary>
        private void SetMessagesViewSort()
        {
            // Replaces any earlier sort with one ascending SentTime key, so the view shows oldest
            // to newest whatever the hash set's order.
            if (_items != null)
            {
                _items.SortDescriptions.Clear();
                _items.SortDescriptions.Add(new SortDescription("SentTime", ListSortDirection.Ascending));

                RefreshTimeline();
            }
        }

        /// <summary>
        /// Anzeigen der letzten Chat-Nachrichten
        /// </summary>
        private async Task DisplayChatMessagesAsync(Jid? otherParty, bool reloadItems)
        {
            // The set and the deferred list are emptied before loading, so the previous chat's
            // items are gone before the new ones arrive.
            await _timelineItemCollectionMutex.WaitAsync();
            _itemsRaw.Clear();
            _timelineItemCollectionMutex.Release();

            _delayLoadItems.Clear();

            await _applicationBase.HistorieHandler.SetChatDisplayedAsync(otherParty);

            if (TimelineDataProvider != null)
            {
                using (new WaitCursor())
                {
                    List<TimelineItem>? list = await TimelineDataProvider.GetTimelineItemsAsync(otherParty, reloadItems);
                    
                    // Newest first, so AddTimelineItem in delay-load mode puts the twenty newest
                    // into the view and defers the rest, and the view re-sorts them ascending.
                    // Example: 45 items give 20 shown and 25 deferred.
                    list.Sort((TimelineItem x, TimelineItem y) =>
                    {
                        return y.SentTime.CompareTo(x.SentTime);
                    });

                    foreach (var item in list)
                    {
                        // Null entries from the provider are skipped.
                        if (item != null)
                        {
                            AddTimelineItem(item, true);
                        }
                    }
                }
            }

            RefreshTimeline();
        }

        /// <summary>
        /// Moves up to twenty deferred items, newest remaining first, into the set, then drops that
        /// many from the front of the list. With 25 deferred, the first call moves 20 and leaves 5,
        /// the next moves 5, and a third finds none and skips the refresh.
        /// </summary>
        public void LoadNextChunkOfMessages()
        {
            var count = 0;
            foreach (var item in _delayLoadItems)
            {
                _timelineItemCollectionMutex.Wait();
                _itemsRaw.Add(item);
                _timelineItemCollectionMutex.Release();
                if (++count == 20)
                {
                    break;
                }
            }

            // The loop stops at twenty, so this removes exactly the count of items moved, and
            // Math.Min keeps it within the list.
            _delayLoadItems.RemoveRange(0, Math.Min(_delayLoadItems.Count, 20));
            // The refresh runs on the UI thread through Invoke, since the collection view is tied
            // to that thread.
            if (count > 0)
            {
                (Application.Current).Dispatcher.Invoke(new Action(() =>
                {
                    RefreshTimeline();
                }));
            }
        }

        /// <summary>
        /// Add TimelineItem into view (as long as it is sorted)
        /// </summary>
        private void AddTimelineItem(TimelineItem timelineItem, bool delayLoad = false)
        {
            // The whole add is done under the collection lock, including building the formatted
            // text. The lock is not reentrant, so code called here must not take it again; it is
            // released in a finally block.
            _timelineItemCollectionMutex.Wait();
            try
            {
            if (timelineItem is TextMessage tm)
            {
                // build formatted text
                _userControl.BuildFormattedText(tm);
            }

            // In delay-load mode the set fills up to twenty items and later ones go to
            // _delayLoadItems; without delayLoad the item always goes into the set. The count is
            // of the set, so an item equal to one already present neither adds nor counts twice.
            if (delayLoad && _itemsRaw.Count >= 20)
            {
                _delayLoadItems.Add(timelineItem);
            }
            else
            {
                _itemsRaw.Add(timelineItem);    
            }
            }
            finally
            {
                _timelineItemCollectionMutex.Release();
            }
        }

        /// <summary>
        /// Removes by HashSet equality and refreshes; a message not in the set changes nothing.
        /// </summary>
        public void RemoveMessage(Message message)
        {
            _timelineItemCollectionMutex.Wait();
            _itemsRaw.Remove(message);
            _timelineItemCollectionMutex.Release();
            RefreshTimeline();
        }

        /// <summary>
        /// Chat mit dem User anzeigen
        /// </summary>
        public async Task ShowChatAsync(Jid? jid, bool reloadItems = false)
        {
            // A null jid returns before the lock is taken. After loading, the control is told the
            // chat is shown, security state is rechecked, contact texts are re-raised and compose
            // is enabled, which the CanCompose setter keeps only while connected; only a reload
            // scrolls to the end.
            if (jid == null)
            {
                return;
            }

            // Only one chat load runs at a time. The lock is released in a finally block, so an
            // exception while loading does not leave it held.
            await _displayChatMutex.WaitAsync();
            try
            {

            log.Debug("Show chat for contact: " + jid?.Bare);
            await DisplayChatMessagesAsync(jid, reloadItems);

            _userControl.FireOnShowChat(jid);
            await UpdateSecureCommunicationAsync(jid);

            OnPropertyChanged("AktuellerKontaktInfo");
            OnPropertyChanged("Contact");
            OnPropertyChanged("PresenceMessage");

            Enabled = true;
            CanCompose = true;

            if (reloadItems)
            {
                _userControl.ScrollToEnd();
            }
            
            }
            finally
            {
                _displayChatMutex.Release();
            }
        }

        #endregion Public Methods

        public void Dispose()
        {
            _applicationBase.EVENTS.XmppDisconnected -= OnXmppDisconnected;
            _applicationBase.EVENTS.XmppConnected -= OnXmppConnected;
        }

        public void InvalidateChat()
        {
            // Disables the chat and compose, empties the set and refreshes; _delayLoadItems is not
            // touched here and is cleared by the next DisplayChatMessagesAsync.
            Enabled = false;
            CanCompose = false;

            _timelineItemCollectionMutex.Wait();
            _itemsRaw.Clear();
            _timelineItemCollectionMutex.Release();
            RefreshTimeline();

            OnPropertyChanged("AktuellerKontaktInfo");
            OnPropertyChanged("Contact");
        }

        /// <summary>
        /// Deletes the request from the history first, then removes it from the set and refreshes.
        /// As async void, callers cannot await it and its exceptions do not reach them.
        /// </summary>
        public async void RemoveSubscriptionRequestMessageAsync(SubscriptionRequestMessage message)
        {
            await _applicationBase.HistorieHandler.DeleteSubscriptionRequestAsync(message.OtherParty);

            await _timelineItemCollectionMutex.WaitAsync();
            _itemsRaw.Remove(message);
            _timelineItemCollectionMutex.Release();
            RefreshTimeline();
        }

        public async Task AddMessageAsync(Message message)
        {
            // An incoming message with no current contact opens its sender's chat; one for the
            // current contact is added, scrolled to and marked displayed; one for any other
            // contact adds nothing. Outgoing messages are always added, and every path ends in a
            // refresh.
            if (message.Direction == DirectionType.In)
            {
                Kontakt? c = TimelineDataProvider?.GetCurrentContact();
                if (c == null)
                {
                    await ShowChatAsync(message.OtherParty);
                }
                else if (message.OtherParty.Bare == c.Jid?.Bare)
                {
                    AddTimelineItem(message);
                    _userControl.ScrollToEnd();
                    // siehe auch TimelineWindowViewModel -> MessageReceivedEvent
                    await _applicationBase.HistorieHandler.SetChatDisplayedAsync(message.OtherParty);
                }
            }
            else
            {
                AddTimelineItem(message);
                _userControl.ScrollToEnd();
            }

            RefreshTimeline();
        }

        #region Events

        private void OnXmppDisconnected(string reason, int reasonCode)
        {
            (Application.Current).Dispatcher.BeginInvoke(new Action(() =>
            {
                CanCompose = false;
            }));

            // Compose is switched off on every disconnect; reason code 1 stops there, and any
            // other code also queues InvalidateChat, which empties the timeline.
            if (reasonCode == 1)
            {
                return;
            }

            (Application.Current)?.Dispatcher.BeginInvoke(new Action(() =>
            {
                InvalidateChat();
            }));
        }

        private async void OnXmppConnected(Jid? myJid)
        {
            // Security state is rechecked before compose is re-enabled, and the setter keeps true
            // only if XmppConnected is set by then.
            await UpdateSecureCommunicationAsync(TimelineDataProvider?.GetCurrentContact()?.Jid);

            (Application.Current).Dispatcher.Invoke(new Action(() =>
            {
                CanCompose = true;
            }));
        }
        #endregion Events

        private bool TimelineFilter(object item)
        {
            // Predicate of the view, called for each item on every refresh. Filter values outside
            // the four cases hide all items. Each passing item starts a read-flag update, so this
            // runs again on every later refresh.
            var timelineItem = (TimelineItem)item;
            bool isValid = false;

            switch (_filter)
            {
                case TimelineItem.FilterType.All:
                    isValid = true;
                    break;

                case TimelineItem.FilterType.AllCalls:
                    isValid = item is CallHistoryItem || item is VoicemessageItem;
                    break;

                case TimelineItem.FilterType.MissedCalls:
                    isValid = item is CallHistoryItem && ((CallHistoryItem)item).Status == CallStatusType.Missed;
                    break;

                case TimelineItem.FilterType.Chats:
                    isValid = item is Message;
                    break;
            }

            if (isValid)
            {
                ResetReadFlagAsync(timelineItem);
            }

            return isValid;
        }

        private async void ResetReadFlagAsync(TimelineItem item)
        {
            // Runs on the thread pool and is not awaited by the filter. Call history items get a
            // flag update through the REST service, where a null task is replaced by a completed
            // one. Incoming messages not yet displayed get a read receipt and are marked
            // Displayed, so later refreshes skip them; a NotConnectedException thrown by the send
            // call leaves Displayed false, so a later pass tries again.
            await Task.Run(async () =>
            {
                if (item is CallHistoryItem chItem)
                {
                    await (RESTWebservice.Instance().SetCallhistoryFlagsAsync(chItem.Id,
                        false, true, this._applicationBase.ApplicationShutdowncancellationToken, false) ?? Task.CompletedTask);
                }
                else if (item is Message msg && item is not VoicemessageItem)
                {
                    if (msg.Direction == DirectionType.In && !msg.Displayed)
                    {
                        try
                        {
                            _applicationBase.XMPPInterface.SendReadReceiptAsync(msg.OtherParty, msg.MessageId);
                            msg.Displayed = true;
                        }
                        catch (NotConnectedException)
                        {
                        }
                    }
                }
            });
        }

        public void RefreshTimeline()
        {
            // Takes the collection lock, so it must not be called while that lock is held; Refresh
            // re-sorts and re-runs TimelineFilter over the whole set.
            _timelineItemCollectionMutex.Wait();
            _items?.Refresh();
            _timelineItemCollectionMutex.Release();
        }

        private async Task UpdateSecureCommunicationAsync(Jid? user)
        {
            if (user == null)
            {
                return;
            }

            try
            {
                // CanSecure needs both a crypto context and only crypto-compatible clients. When
                // it holds, SecureCommunication follows the stored chat, or true if none is
                // stored; otherwise it is false. An ArgumentNullException is logged and a
                // NotConnectedException ignored, and flags not yet assigned keep their values.
                var containsCryptoCapableClient = await _applicationBase.XMPPInterface.HasCryptoContextAsync(user) &&
                    PEPStatusHandler.Instance().HasOnlyCryptoCompatibleClients(user);
                CanSecure = containsCryptoCapableClient;
                if (containsCryptoCapableClient)
                {
                    Chat? historyChat = await _applicationBase.HistorieHandler.GetChatAsync(user);
                    if (historyChat != null)
                    {
                        SecureCommunication = historyChat.Secure;
                    }
                    else
                    {
                        // Use secure communication by default
                        SecureCommunication = true;
                    }
                }
                else
                {
                    SecureCommunication = false;
                }
            }
            catch (ArgumentNullException ane)
            {
                log.Warn(ane.Message);
            }
            catch (NotConnectedException)
            {
            }
        }
    }
}
