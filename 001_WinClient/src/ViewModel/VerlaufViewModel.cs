/*
 * Builds the timeline of calls, voicemails and chat messages and shows it through one WPF
 * CollectionView over a private list. In Contacts mode the list holds one row per merged contact,
 * sorted by its newest entry. DisplayVerlaufForContact switches to Details mode and fills the same
 * list with that contact's entries in ascending time. Instances come from CreateAsync, which
 * creates the view, runs a first full rebuild and then subscribes to CalllistUpdate so that later
 * updates rebuild again; Dispose removes that subscription. A generation counter lets a rebuild
 * that has been overtaken drop its result.
 */
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace WinClient.ViewModel
{
    public class VerlaufViewModel : INotifyPropertyChanged, IDisposable
    {
        private QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBase = null;
        private CollectionView _verlauf = null;
        private TimelineItem.FilterType _filter = TimelineItem.FilterType.All;
        private ViewModeType _viewMode = ViewModeType.Contacts;
        /// <summary>
        /// Contact rows from the last completed reload, replayed by FillVerlaufAsync(false) without
        /// querying the repositories again.
        /// </summary>
        private List<VerlaufKontaktItem> verlaufKontakte = new List<VerlaufKontaktItem>();
        /// <summary>
        /// This is a plain List, so the view does not see additions or removals by itself; every
        /// change to it is followed by RefreshVerlaufView.
        /// </summary>
        private List<VerlaufItem> _verlaufRaw = new List<VerlaufItem>();
        /// <summary>
        /// Incremented by each FillVerlaufAsync and DisplayVerlaufForContact call; a rebuild
        /// compares it with the value it took at its start.
        /// </summary>
        private int _fillGeneration = 0;
        VerlaufKontaktItem _kontakt;
        bool _isNotComposing = false;
        bool _isComposing = false;
        bool _isRecording = false;
        public CollectionView Verlauf { get => _verlauf; }

        /// <summary>
        /// The filter is also stored on the application base, where InitializeAsync reads it back.
        /// The setter refreshes the view immediately, so it must not run before InitializeAsync has
        /// created _verlauf.
        /// </summary>
        public TimelineItem.FilterType Filter { get => _filter; set { _filter = value; _applicationBase.AktuellerVerlaufFilter = _filter; OnPropertyChanged("Filter"); RefreshVerlaufView(); } }

        public ViewModeType ViewMode { get => _viewMode; set { _viewMode = value; OnPropertyChanged("ViewMode"); } }

        public VerlaufKontaktItem Kontakt { get => _kontakt; set { _kontakt = value; OnPropertyChanged("Kontakt"); } }

        public bool SecureCommunication { get => true; }

        public bool IsNotComposing { get => _isNotComposing; set { _isNotComposing = value; OnPropertyChanged("IsNotComposing"); } }

        public bool IsComposing { get => _isComposing; set { _isComposing = value; OnPropertyChanged("IsComposing"); } }

        public bool IsRecording { get => _isRecording; set { _isRecording = value; OnPropertyChanged("IsRecording"); } }

        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        public enum ViewModeType
        { 
            Contacts,
            Details
        }


        /// <summary>
        /// The returned task completes with the instance only after the first rebuild, so callers
        /// must await it before using the view or the filter.
        /// </summary>
        public static Task<VerlaufViewModel> CreateAsync(QUAROZO.Domain.Models.Others.ApplicationBaseX applicationBase)
        {
            var ret = new VerlaufViewModel();
            return ret.InitializeAsync(applicationBase);
        }

        private async Task<VerlaufViewModel> InitializeAsync(QUAROZO.Domain.Models.Others.ApplicationBaseX applicationBase)
        {
            _applicationBase = applicationBase;
            _filter = _applicationBase.AktuellerVerlaufFilter;

            // For a List source WPF returns a ListCollectionView, which the cast accepts; the
            // filter is attached before the first fill, so rows are filtered from the start.
            _verlauf = (CollectionView)CollectionViewSource.GetDefaultView(_verlaufRaw);
            _verlauf.Filter = VerlaufFilter;
            
            await FillVerlaufAsync(true);
            // Because the subscription comes after the first rebuild, update events raised during
            // that rebuild are not received by this instance.
            _applicationBase.EVENTS.CalllistUpdate += OnCalllistUpdate;
            return this;
        }

        /// <summary>
        /// Update calllist if notified
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnCalllistUpdate(object? sender, EventArgs args)
        {
            // The rebuild is moved onto the UI thread because it changes bound properties and the
            // view. Invoke returns once the async lambda reaches its first await; the rest of the
            // rebuild continues on the UI thread without the event raiser waiting for it.
            Application.Current.Dispatcher.Invoke(async () =>
            {
                await FillVerlaufAsync(true);
            });
        }

        /// <summary>
        /// Verlauf komplett neu aufbauen 
        /// </summary>
        public async Task FillVerlaufAsync(bool reload)
        {
            // Mode, filter and selected contact are reset first, and setting Filter also writes
            // All to the application base and refreshes the view. With reload false, the rows
            // cached by the last completed reload are put back without any lookups.
            var generation = ++_fillGeneration;
            ViewMode = ViewModeType.Contacts;
            Filter = TimelineItem.FilterType.All;
            Kontakt = null;
            _verlaufRaw.Clear();
            
            if (reload)
            {
                var aktuellerVerlauf = await GetVerlaufListAsync();
                var kontaktVerlauf = new Dictionary<int, VerlaufKontaktItem>();

                foreach (var verlaufItem in aktuellerVerlauf)
                {
                    string number = null;
                    var name = verlaufItem.Name;
                    var jid = verlaufItem.Jid;
                    var unreadItem = false;

                    // Chat entries supply no number, so only the name and JID lookups can match
                    // them. An entry counts as unread when it is an undisplayed chat, a new
                    // voicemail or an unread call record; any other entry type counts as read.
                    switch (verlaufItem)
                    {
                        case VerlaufChatItem verlaufChatItem:
                        {
                            unreadItem = !verlaufChatItem.Displayed;
                            break;
                        }
                        case VerlaufVoicemessageItem verlaufVoicemessageItem:
                        {
                            number = verlaufVoicemessageItem.Nummer;
                            unreadItem = verlaufVoicemessageItem.NewMessage;
                            break;
                        }
                        case VerlaufCallHistoryItem verlaufCallHistoryItem:
                        {
                            number = verlaufCallHistoryItem.Nummer;
                            unreadItem = !verlaufCallHistoryItem.Read;
                            break;
                        }
                    }

                    // The JID and number lookups run only when the name lookup returns a list. An
                    // entry is therefore dropped when that lookup returns null, and also when all
                    // three lookups together find no contact.
                    var contacts = await ContactRepository.Instance().FindAsync(name);
                    if (contacts != null)
                    {
                        var otherContacts = await ContactRepository.Instance().FindForJidAsync(jid);
                        if (otherContacts != null) contacts.AddRange(otherContacts);

                        var nrContacts = ContactRepository.Instance().FindForNumber(number);
                        if (nrContacts != null) contacts.AddRange(nrContacts);

                        if (contacts.Count > 0)
                        {
                            var contact = ContactNextGeneration.MergeContacts(contacts);
                            // The merged contact's custom hash is the grouping key. A call found
                            // by number and a chat found by JID that merge to the same hash end up
                            // in one row, which then holds both entries and, if both are unread,
                            // has an UnreadItemCount of 2.
                            var contactHash = contact.GetCustomHashCode();
                            if (!kontaktVerlauf.TryGetValue(contactHash, out VerlaufKontaktItem verlaufKontaktListItem))
                            {
                                // First time the contact is shown here.
                                verlaufKontaktListItem = new VerlaufKontaktItem(contact);
                                kontaktVerlauf.Add(contactHash, verlaufKontaktListItem);
                            }
                            else
                            {
                                // Repeated appearance of the contact, so update its available infos:
                                if (contact.JidJid != null)  verlaufKontaktListItem.Jid = contact.JidJid;
                            }
                            verlaufKontaktListItem.AddVerlaufItem(verlaufItem);
                            verlaufKontaktListItem.UnreadItemCount += unreadItem ? 1 : 0; 
                        }
                    }
                }

                // Reached after the awaits above: if another rebuild or DisplayVerlaufForContact
                // started meanwhile, the counter has moved on and this result is discarded,
                // leaving the list and the cache to the newer call. For example, rebuild A takes
                // 1, an update starts rebuild B with 2, and A returns here without adding
                // anything.
                if (generation != _fillGeneration) return;
                verlaufKontakte.Clear();
                foreach (var kontaktVerlaufItem in kontaktVerlauf.Values)
                {
                    _verlaufRaw.Add(kontaktVerlaufItem);
                    verlaufKontakte.Add(kontaktVerlaufItem);
                }
            } 
            else 
            {
                foreach (var kontaktVerlaufItem in verlaufKontakte)
                {
                    _verlaufRaw.Add(kontaktVerlaufItem);
                }
            }
            // Applied in both branches: the newest contact comes first by LastItemTimestamp, and
            // the view is then refreshed to show the refilled list.
            SetKontaktVerlaufViewSort();
        }


        /// <summary>
        /// Verlauf Liste zusammenstellen
        /// </summary>
        /// <returns></returns>
        private async Task<List<VerlaufItem>> GetVerlaufListAsync()
        {
            // Entries are appended source by source (calls, then voicemails, then chats) and are
            // not sorted here; ordering comes from the view's sort descriptions. A null source
            // list is skipped.
            var ret = new List<VerlaufItem>();

            // Anrufe aus der Anruferliste
            var callHistoryList = _applicationBase.CallHistory.CallHistoryList;
            if (callHistoryList != null)
            {
                foreach (var callHistoryItem in callHistoryList)
                {
                    ret.Add(new VerlaufCallHistoryItem(callHistoryItem));
                }
            }

            // Voicemails
            var voicemessageList = _applicationBase.VoicemessageHandler.VoicemessageList;
            if (voicemessageList != null)
            {
                foreach(var voicemessageItem in voicemessageList)
                {
                    ret.Add(new VerlaufVoicemessageItem(voicemessageItem));
                }
            }

            // Chat Nachrichten aus der Datenbank
            var chatMessageList = await _applicationBase.HistorieHandler.GetMessagesAsync(null, false, _applicationBase.Settings.GetIntValue(typeof(SettingTimeCallhistoryItems)).GetValueOrDefault());
            // The chat query's limit comes from SettingTimeCallhistoryItems and falls back to 0
            // when that setting has no value.
            if (chatMessageList != null)
            { 
                foreach (var chatMessage in chatMessageList)
                {
                    // Messages without an OtherParty are left out, since both the name and the JID
                    // are taken from it.
                    if (chatMessage.OtherParty != null)
                    {
                        var verlaufChatItem = new VerlaufChatItem();
                        verlaufChatItem.Name = chatMessage.OtherParty.Bare;
                        verlaufChatItem.Timestamp = chatMessage.SentTime;
                        verlaufChatItem.Direction = chatMessage.Direction == DirectionType.In ? DirectionType.In : DirectionType.Out;
                        verlaufChatItem.Jid = chatMessage.OtherParty;
                        verlaufChatItem.Displayed = chatMessage.Displayed;
                        if (chatMessage is TextMessage textMessage)
                        {
                            verlaufChatItem.Text = textMessage.Text;
                        }

                        if (chatMessage.Displayed)
                        {
                            verlaufChatItem.Action = VerlaufItem.ActionType.Chat;
                        }
                        else
                        {
                            verlaufChatItem.Action = VerlaufItem.ActionType.UnreadChat;
                        }
                        ret.Add(verlaufChatItem);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Verlauf zu einem speziellen Kontakt anzeigen
        /// Die Liste zum Kontakt ist bereits aufgebaut und nach Zeit sortiert
        /// </summary>
        /// <param name="verlaufKontaktItem"></param>
        public void DisplayVerlaufForContact(VerlaufKontaktItem verlaufKontaktItem)
        {
            // Bumping the counter makes a rebuild that is still waiting on its lookups discard its
            // result, so it cannot replace the detail list. The current filter stays in force for
            // the detail entries.
            _fillGeneration++;
            ViewMode = ViewModeType.Details;
            Kontakt = verlaufKontaktItem;
            _verlaufRaw.Clear();
            foreach (VerlaufItem verlaufItem in verlaufKontaktItem.VerlaufList) 
            { 
                _verlaufRaw.Add(verlaufItem);
            }
            SetVerlaufViewSort();
        }

        public void RefreshVerlaufView()
        {
            // Refresh re-reads the list and re-applies the filter and sort descriptions; it throws
            // if called before InitializeAsync has created the view.
            _verlauf.Refresh();
            OnPropertyChanged("Verlauf");
        }

        /// <summary>
        /// Sortierung der Übersichtsanzeige nach Letzter Timestamp
        /// </summary>
        private void SetKontaktVerlaufViewSort()
        {
            if (_verlauf != null)
            {
                _verlauf.SortDescriptions.Clear();
                _verlauf.SortDescriptions.Add(new SortDescription("LastItemTimestamp", ListSortDirection.Descending));
                RefreshVerlaufView();
            }
        }

        /// <summary>
        /// Sortierung der Verlauf Detail Ansicht nach Timestamp
        /// </summary>
        private void SetVerlaufViewSort()
        {
            if (_verlauf != null)
            {
                _verlauf.SortDescriptions.Clear();
                _verlauf.SortDescriptions.Add(new SortDescription("Timestamp", ListSortDirection.Ascending));
                RefreshVerlaufView();
            }
        }

        /// <summary>
        /// Anzeigefilter für Verlauf Liste
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool VerlaufFilter(object item)
        {
            // A contact row (Action Contact) passes when one of the entries it holds passes.
            if (item is VerlaufKontaktItem verlaufKontaktItem) return verlaufKontaktItem.VerlaufList.Any(VerlaufFilter);
            // Anything that is not a contact row must be a VerlaufItem, or the cast throws.
            // Voicemails count as calls under both AllCalls and MissedCalls, and a filter value
            // not handled here hides every entry. Example: under Voicemail, a contact with two
            // calls and one voicemail stays listed, and its details show only the voicemail.
            VerlaufItem verlaufItem = (VerlaufItem)item;
            bool ret = false;
            switch (_filter)
            {
                case TimelineItem.FilterType.All:
                    ret = true;
                    break;
                case TimelineItem.FilterType.AllCalls:
                    ret = verlaufItem.Action == VerlaufItem.ActionType.IncomingCall || verlaufItem.Action == VerlaufItem.ActionType.OutgoingCall || verlaufItem.Action == VerlaufItem.ActionType.MissedCall || verlaufItem.Action == VerlaufItem.ActionType.Voicemail;
                    break;
                case TimelineItem.FilterType.MissedCalls:
                    ret = verlaufItem.Action == VerlaufItem.ActionType.MissedCall || verlaufItem.Action == VerlaufItem.ActionType.Voicemail;
                    break;
                case TimelineItem.FilterType.Voicemail:
                    ret = verlaufItem.Action == VerlaufItem.ActionType.Voicemail;
                    break;
                case TimelineItem.FilterType.Chats:
                    ret = verlaufItem.Action == VerlaufItem.ActionType.Chat || verlaufItem.Action == VerlaufItem.ActionType.UnreadChat;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Allgemeine PropertyChanged Notifikation
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public so that the view and other callers can raise notifications by name; nothing
        /// happens when no handler is attached.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            // Removes the handler added in InitializeAsync so the application events no longer
            // reach this instance; it relies on InitializeAsync having set _applicationBase.
            _applicationBase.EVENTS.CalllistUpdate -= OnCalllistUpdate;
        }
    }
}
