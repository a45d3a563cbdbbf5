/*
 * Pages contacts into an observable list for display. It loads either the favorites or the search
 * results from ContactRepository, sorts them by SortBy, and appends chunks of 30 each time
 * LoadAsync is called. A call with reloadList true clears the list and starts again at page 0,
 * while later calls append the next chunk. When the repository or its sources change, the list is
 * reloaded from page 0 on the UI dispatcher with the last search text. AddContact and
 * DeleteContact change only the displayed collection.
 */
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Others;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using WinClient.Model.Other;

namespace WinClient.ViewModel
{
    public class ContactsViewModel : INotifyPropertyChanged
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ApplicationBaseX _applicationBase;

        /// <summary>
        /// Index of the next chunk to load; it advances only when a chunk returns rows.
        /// </summary>
        private int _page = 0;
        private int _chunkSize = 30;
        private string _lastSearchText;

        /// <summary>
        /// _searchList holds the last fetched result and _sortedList its ordering; each LoadAsync
        /// call re-sorts _searchList.
        /// </summary>
        private List<ContactNextGeneration> _sortedList;
        private List<ContactNextGeneration> _searchList;

        // Backer for the observable collection
        private CollectionView _contacts;
        private string _contactSearch = null;

        /// <summary>
        /// An ObservableCollection raises its own change events, so rows added or removed here
        /// appear in _contacts without a Refresh.
        /// </summary>
        private ObservableCollection<ContactNextGeneration> _contactsRaw = new ObservableCollection<ContactNextGeneration>();

        public static Task<ContactsViewModel> CreateAsync(ApplicationBaseX applicationBase)
        {
            var ret = new ContactsViewModel();
            return ret.InitializeAsync(applicationBase);
        }

        /// <summary>
        /// Loads the first chunk before subscribing, so a repository event cannot start a reload
        /// during the initial load.
        /// </summary>
        private async Task<ContactsViewModel> InitializeAsync(ApplicationBaseX applicationBase)
        {
            this._applicationBase = applicationBase;

            this._contacts = (CollectionView)CollectionViewSource.GetDefaultView(this._contactsRaw);
            await this.LoadAsync(true, null);

            this._applicationBase.EVENTS.ContactRepositoryChanged += OnContactRepositoryChanged;
            this._applicationBase.EVENTS.ContactSourcesChanged += OnContactSourcesChanged;

            return this;
        }

        // The observable display collection

        public CollectionView Contacts
        {
            get
            {
                return _contacts;
            }
        }

        public SortBy SortBy { get; set; }

        /// <summary>
        /// Reloads from page 0 with the last search text; the work runs on the UI dispatcher, which
        /// owns the collection.
        /// </summary>
        private async void OnContactRepositoryChanged(object sender, EventArgs e)
        {
            await Application.Current.Dispatcher.InvokeAsync(
                async () => await LoadAsync(true, null)
            );
        }

        private async void OnContactSourcesChanged(object sender, EventArgs e)
        {
            await Application.Current.Dispatcher.InvokeAsync(
                async () => await LoadAsync(true, null)
            );
        }

        /// <summary>
        /// Decides whether the repository has to be queried again. With a null searchText the last
        /// text is reused and refetched only when reloadList is true. A non-null text is refetched
        /// only when it differs from the last one. Example: calling LoadAsync(false, "abc") after
        /// "abc" skips the fetch and appends the next 30 rows of the same result.
        /// </summary>
        public async Task LoadAsync(bool reloadList = false, string searchText = null)
        {
            if (reloadList)
            {
                this._contactsRaw.Clear();
                this._page = 0;
            }

            bool reloadData;
            if (searchText == null)
            {
                reloadData = reloadList;
                searchText = this._lastSearchText;
            }
            else
            {
                reloadData = (searchText != this._lastSearchText);
                this._lastSearchText = searchText;
            }

            // await task
            var rawData = await GetChunkDataAsync(this._page, searchText, this.SortBy, reloadData);

            // At the end of the result an empty chunk leaves _page unchanged, so further calls
            // keep returning nothing.
            if (rawData.Count > 0)
            {
                foreach (var d in rawData)
                {
                    this._contactsRaw.Add(d);
                }

                this._page++; // next chunk
            }
        }

        /// <summary>
        /// Empty or whitespace search text loads the favorites, and anything else searches on the
        /// trimmed text. A null result gives an empty chunk. A Property value not listed in the
        /// switch leaves _sortedList as it was from the previous call.
        /// </summary>
        private async Task<List<ContactNextGeneration>> GetChunkDataAsync(int page, string searchText, SortBy sortBy, bool reloadData)
        {
            if (reloadData)
            {
                if (string.IsNullOrWhiteSpace(searchText))
                {
                    _searchList = await ContactRepository.Instance().GetFavoritesAsync();
                }
                else
                {
                    _searchList = await ContactRepository.Instance().FindAsync(searchText.Trim());
                }
            }

            if (_searchList == null)
            {
                return new List<ContactNextGeneration>();
            }

            // Without a SortBy the list is ordered by FullnameReverse ascending, the same as Name
            // ascending.
            if (sortBy == null)
            {
                _sortedList = _searchList.OrderBy(o => o.FullnameReverse).ToList();
            }
            else
            {
                if (sortBy.IsAscending) // Ascending
                {
                    switch (sortBy.Property)
                    {
                        case SortByProperty.Name:
                            _sortedList = _searchList.OrderBy(o => o.FullnameReverse).ToList();
                            break;
                        case SortByProperty.City:
                            _sortedList = _searchList.OrderBy(o => o.City).ToList();
                            break;
                        case SortByProperty.Company:
                            _sortedList = _searchList.OrderBy(o => o.Company).ToList();
                            break;
                        case SortByProperty.Number:
                            _sortedList = _searchList.OrderBy(o => o.DefaultNumber).ToList();
                            break;
                        case SortByProperty.Source:
                            _sortedList = _searchList.OrderBy(o => o.SourceDescription).ToList();
                            break;
                    }
                }
                else // not ascending
                {
                    switch (sortBy.Property)
                    {
                        case SortByProperty.Name:
                            _sortedList = _searchList.OrderByDescending(o => o.FullnameReverse).ToList();
                            break;
                        case SortByProperty.City:
                            _sortedList = _searchList.OrderByDescending(o => o.City).ToList();
                            break;
                        case SortByProperty.Company:
                            _sortedList = _searchList.OrderByDescending(o => o.Company).ToList();
                            break;
                        case SortByProperty.Number:
                            _sortedList = _searchList.OrderByDescending(o => o.DefaultNumber).ToList();
                            break;
                        case SortByProperty.Source:
                            _sortedList = _searchList.OrderByDescending(o => o.SourceDescription).ToList();
                            break;
                    }
                }
            }

            // page 2 skips 60 rows and takes 30, so a result of 70 contacts gives its last 10.
            return _sortedList
                .Skip(page * _chunkSize)
                .Take(_chunkSize)
                .ToList();
        }

        private void RefreshContactList()
        {
            _contacts.Refresh();
            OnPropertyChanged(nameof(Contacts));
        }

        public void DeleteContact(ContactNextGeneration contact)
        {
            _contactsRaw.Remove(contact);
        }

        public string ContactSearch
        {
            get { return _contactSearch; }
            set
            {
                _contactSearch = value;
                OnPropertyChanged(nameof(ContactSearch));
            }
        }

        /// <summary>
        /// The new contact has id 0 and takes the private phonebook plugin's source when that
        /// source exists. It is inserted at index 0 so it shows at the top of the list.
        /// </summary>
        public ContactNextGeneration AddContact()
        {
            var newContact = new ContactNextGeneration(0);

            var defaultSource = ContactRepository.GetContactSource(PhonebookPrivateStaticPlugin.PluginId);
            if (defaultSource != null)
            {
                newContact.SourceId = defaultSource.UniqueId;
            }

            _contactsRaw.Insert(0, newContact);

            return newContact;
        }

        /// <summary>
        /// Lets a view raise PropertyChanged for any property name, for example after changing a
        /// value this class does not track.
        /// </summary>
        public void UpdateBinding(string propertyName)
        {
            OnPropertyChanged(propertyName);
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
        #endregion // INotifyPropertyChanged Members
    }
}
