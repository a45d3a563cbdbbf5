/*
 * Drives the chat contact list. It builds a sorted, filtered default view over the shared
 * KontaktVerlaufHandler.Kontakte collection, keeps the bare Jids that have chat history, and
 * tracks which contact is active. Instances come from CreateAsync, because InitializeAsync wires
 * the view and subscribes to ChatHistoryUpdate. Each history update recopies the chat keys and
 * refreshes the view on the UI dispatcher, so with no search text the list shows only contacts
 * that have chats. ActivateKontakt makes one contact current in ApplicationBaseX, and SetPage has
 * to be called before it because activation may scroll the page.
 */
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Language;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using WinClient.Model;
using WinClient.View;

namespace WinClient.ViewModel
{
    public class ChatViewModel : INotifyPropertyChanged
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public ChatPage _page;
        /// <summary>
        /// Bare Jids of all chats in the history, recopied on every history update; KontakteFilter
        /// reads it when no search text is set.
        /// </summary>
        private List<string> _chats = new List<string>();

        private ApplicationBase _applicationBaseUI;
        private ApplicationBaseX _applicationBase;
        private string debugId = Guid.NewGuid().ToString();

        private ListCollectionView _kontakte;
        public ListCollectionView Kontakte { get { return _kontakte; } }
        /// <summary>
        /// Search text from FilterContacts; null or whitespace switches KontakteFilter to chat-only
        /// mode.
        /// </summary>
        private string _currentKontakteFilter;

        /// <summary>
        /// The constructor is parameterless, so the view setup and event subscription happen in
        /// InitializeAsync, which returns the same instance.
        /// </summary>
        public static Task<ChatViewModel> CreateAsync(ApplicationBase applicationBase)
        {
            var ret = new ChatViewModel();
            return ret.InitializeAsync(applicationBase);
        }

        private async Task<ChatViewModel> InitializeAsync(ApplicationBase applicationBase)
        {
            _applicationBaseUI = applicationBase;
            _applicationBase = ApplicationBaseX.Instance();

            // Filled with all contacts
            _kontakte = (ListCollectionView)CollectionViewSource.GetDefaultView(_applicationBase.KontaktVerlaufHandler.Kontakte);
            // Most recent chat first, with Name ascending breaking ties between equal LastChatTime
            // values.
            _kontakte.SortDescriptions.Add(new SortDescription("LastChatTime", ListSortDirection.Descending));
            _kontakte.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            // Live sorting on LastChatTime re-sorts a row as soon as that property changes, which
            // is how MoveContactToTop moves a contact up without a Refresh.
            _kontakte.IsLiveSorting = true;
            _kontakte.LiveSortingProperties.Add("LastChatTime");
            _kontakte.Filter = KontakteFilter;

            FillContacts();
            _applicationBase.EVENTS.ChatHistoryUpdate += OnChatHistoryUpdate;

            return this;
        }


        public void SetPage(ChatPage page)
        {
            this._page = page;
        }

        /// <summary>
        /// Decides row visibility. With an empty filter a contact shows only if it has chat
        /// history. Otherwise it matches a case-insensitive prefix of Lastname or Firstname, or an
        /// exact Jid User or Username. Contacts without ContactInfo match a prefix of Name.
        /// Example: filter "an" shows Firstname "Anna" but not Lastname "Jansen".
        /// </summary>
        private bool KontakteFilter(object item)
        {
            Kontakt kontakt = (Kontakt)item;
            if (string.IsNullOrWhiteSpace(_currentKontakteFilter))
            {
                // Only contacts as filter, only with chat items
                if (_chats.Contains(kontakt.Jid?.Bare))
                {
                    return true;
                }
            }
            else if (kontakt.ContactInfo != null)
            {
                if (kontakt.ContactInfo.Lastname.ToLower().StartsWith(_currentKontakteFilter.ToLower())
                    || kontakt.ContactInfo.Firstname.ToLower().StartsWith(_currentKontakteFilter.ToLower()))
                {
                    return true;
                }
                // Jid parts are compared exactly and case-sensitively, unlike the name prefixes
                // above.
                if (kontakt.Jid?.User == _currentKontakteFilter
                    || kontakt.Jid?.Username == _currentKontakteFilter)
                {
                    return true;
                }
            }
            else if (kontakt.Name.ToLower().StartsWith(_currentKontakteFilter.ToLower()))
            {
                return true;
            }
            return false;
        }

        private void OnChatHistoryUpdate(object sender, EventArgs e)
        {
            UpdateActiveChatsList();
        }

        private void UpdateActiveChatsList()
        {
            // Replaces the whole list with a new copy of the keys rather than merging, so chats
            // removed from the history disappear from the filter as well.
            _chats = _applicationBase.HistorieHandler.Historie.Chats.Keys.ToList();
            // Invoke runs the Refresh synchronously on the UI thread, which owns the view.
            Application.Current.Dispatcher.Invoke(
                () => _kontakte.Refresh()
            );
        }

        public void FillContacts()
        {
            // Fill _chats List with the ids of all chats
            UpdateActiveChatsList();
        }

        /// <summary>
        /// Matches on the bare Jid, so any resource part is ignored; returns the first match, or
        /// null for a null jid or no match.
        /// </summary>
        private Kontakt FindKontaktInList(Jid jid)
        {
            if (jid != null)
            {
                return _applicationBase.KontaktVerlaufHandler.Kontakte.FirstOrDefault(k => k.Jid != null && k.Jid.Bare == jid.Bare);
            }
            return null;
        }

        /// <summary>
        /// Deactivates every listed contact, then builds a Kontakt whose Jid is set through SetJid
        /// and returns it to the caller.
        /// </summary>
        private Kontakt AddNewKontaktToKontaktVerlauf(Jid jid, string name, Kontakt.StateType state)
        {
            DeactivateKontakteInList();
            Kontakt newKontakt = new Kontakt()
            {
                Name = name,
                State = state
            };

            newKontakt.SetJid(jid);

            return newKontakt;
        }

        /// <summary>
        /// Only Active contacts are switched to Inactive; contacts in any other state keep it.
        /// </summary>
        public void DeactivateKontakteInList()
        {
            foreach (var kontakt in _applicationBase.KontaktVerlaufHandler.Kontakte)
            {
                if (kontakt.State == Kontakt.StateType.Active)
                {
                    kontakt.State = Kontakt.StateType.Inactive;
                }
            }
        }

        /// <summary>
        /// Makes the contact for otherParty current, using a new Kontakt when none with the same
        /// bare Jid exists. A new or never-opened contact always scrolls to the end. An already
        /// opened one scrolls only when it has unread messages, e.g. 3 unread scrolls and 0 does
        /// not. Returns null for a null otherParty.
        /// </summary>
        public Kontakt ActivateKontakt(Jid otherParty, string name = "")
        {
            if (otherParty == null)
            {
                return null;
            }
            DeactivateKontakteInList();
            Kontakt newKontakt = FindKontaktInList(otherParty);

            bool scrollToEnd;
            if (newKontakt == null)
            {
                // Der Kontakt existiert nicht
                newKontakt = AddNewKontaktToKontaktVerlauf(otherParty, name, Kontakt.StateType.Active);
                scrollToEnd = true;
            }
            else
            {
                // Der Kontakt existiert bereits
                if (!newKontakt.AlreadyOpened)
                {
                    scrollToEnd = true;
                }
                else
                {
                    // The unread count is read here, before it is reset to 0 below; swapping that
                    // order would stop the scroll from ever happening for opened contacts.
                    scrollToEnd = newKontakt.UnreadMessageCount > 0;
                }
                newKontakt.State = Kontakt.StateType.Active;
                newKontakt.AlreadyOpened = true;
            }

            _applicationBase.AktuellerKontakt = newKontakt;

            if (scrollToEnd)
            {
                // _page is the page given to SetPage.
                _page.ScrollToEnd();
            }

            if (newKontakt != null)
            {
                newKontakt.UnreadMessageCount = 0;
            }

            return newKontakt;
        }

        public void FilterContacts(string filterText)
        {
            _currentKontakteFilter = filterText;
            _kontakte.Refresh();
            // Refresh can hide or show rows, so ACTIVE is set again from AktuellerKontakt; a
            // listed contact without a Jid is set INACTIVE.
            SetCurrentContactActive();
        }

        /// <summary>
        /// Walks the whole source collection, including rows the filter hides, and compares bare
        /// Jids with AktuellerKontakt.
        /// </summary>
        private void SetCurrentContactActive()
        {
            foreach (Kontakt kontakt in _applicationBase.KontaktVerlaufHandler.Kontakte)
            {
                if (kontakt.Jid != null && kontakt.Jid.Bare == _applicationBase.AktuellerKontakt?.Jid?.Bare)
                {
                    kontakt.State = Kontakt.StateType.Active;
                }
                else
                {
                    kontakt.State = Kontakt.StateType.Inactive;
                }
            }
        }

        /// <summary>
        /// Setting LastChatTime to now puts the contact first through the live sorting set up in
        /// InitializeAsync.
        /// </summary>
        public void MoveContactToTop(Kontakt otherParty)
        {
            if (otherParty != null)
            {
                otherParty.LastChatTime = DateTime.Now;
            }
        }

        public void SetChatState(Jid jid, int state)
        {
            var kontakt = FindKontaktInList(jid);
            if (kontakt != null)
            {
                // Looks up the contact by bare Jid, then returns early unless the translated
                // presence equals 6.
                var presence = PresenceHandler.TranslateChatState2LocalPresence(state);
                if (presence != 6)
                {
                    return;
                }
                var message = Localization.GetString("PresenceComposing") + " ...";
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
