/*
 * Presents the call history and voicemail lists to WPF bindings. Each list lives in a raw
 * observable collection, wrapped in a default CollectionView that is sorted newest first by
 * SentTime and filtered. The fill methods copy the domain lists into the raw collections on a
 * worker thread. They then dispatch a view refresh to the UI thread and clear the matching badge
 * when its tab is showing. Domain events for contact, call list and voicemail changes trigger
 * refreshes or refills, and deletions go through the REST service before removing items locally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.Rest;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.CallHistory;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Services.Settings;
using WinClient.Model;
using WinClient.Tools;

namespace WinClient.ViewModel
{
    /// <summary>
    /// Raises PropertyChanged by name after view refreshes so bindings re-read the CollectionView
    /// properties.
    /// </summary>
    public class CallHistoryViewModel : INotifyPropertyChanged
    {
        private readonly ObservableCollection<VoicemessageItem> _voicemessagesRaw = new AsyncObservableCollection<VoicemessageItem>();
        private readonly ObservableCollection<CallHistoryItem> _callhistoryRaw = new AsyncObservableCollection<CallHistoryItem>();
        private static readonly QUAROZO.Domain.Services.Logging.LoggerService log = QUAROZO.Domain.Services.Logging.LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Constructs the instance and returns InitializeAsync's task, which yields that same
        /// instance; the initial fills it starts are not awaited, so the returned model may still
        /// be empty.
        /// </summary>
        public static Task<CallHistoryViewModel> CreateAsync(ApplicationBase applicationBase)
        {
            var ret = new CallHistoryViewModel();
            return ret.InitializeAsync(applicationBase);
        }

        private WinClient.Model.ApplicationBase _applicationBaseUI;
        private QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBase;
        /// <summary>
        /// Number of items the call history filter has accepted during the current refresh pass;
        /// RefreshCallhistoryView zeroes it before each Refresh so the item limit applies per pass.
        /// </summary>
        private int _callhistoryFilterCount;
        private CollectionView _voicemessages;
        private CollectionView _callhistory;
        private bool _voicemessagesVisible;
        private CallHistory.FilterType _callHistoryFilter;
        /// <summary>
        /// Static with capacity 1, so one lock per list is shared by every instance; fills,
        /// refreshes, badge resets, update handlers and deletes of that list all take it and must
        /// release it or later callers wait.
        /// </summary>
        private static readonly SemaphoreSlim s_mutexCallhistory = new(1, 1);
        private static readonly SemaphoreSlim _s_mutexVoicemessages = new(1, 1);

        private async Task<CallHistoryViewModel> InitializeAsync(ApplicationBase applicationBase)
        {
            _applicationBaseUI = applicationBase;
            _applicationBase = ApplicationBaseX.Instance();

            // GetDefaultView returns the default view shared by all bindings to this raw
            // collection, so they all see this sorting and filter.
            _voicemessages = (CollectionView)CollectionViewSource.GetDefaultView(_voicemessagesRaw);
            _voicemessages.SortDescriptions.Add(new SortDescription("SentTime", ListSortDirection.Descending));
            _voicemessages.Filter = VoicemessagesFilter;
            _callhistory = (CollectionView)CollectionViewSource.GetDefaultView(_callhistoryRaw);
            _callhistory.SortDescriptions.Add(new SortDescription("SentTime", ListSortDirection.Descending));
            _callhistory.Filter = CallhistoryFilter;

            // Goes through the property setter, so it also stores All in the settings and
            // refreshes the still-empty view.
            CallHistoryFilter = CallHistory.FilterType.All;

            // Neither fill is awaited; both run in the background while initialization returns.
            FillVoicemessagesAsync(_applicationBase.ApplicationShutdowncancellationToken);
            FillCallhistoryAsync(_applicationBase.ApplicationShutdowncancellationToken);

            _applicationBase.EVENTS.ContactRepositoryChanged += OnContactRepositoryChanged;
            _applicationBase.EVENTS.CalllistUpdate += OnCalllistUpdate;
            _applicationBase.EVENTS.VoicemessagesUpdate += OnVoicemessagesUpdate;

            return this;
        }

        public CollectionView Voicemessages => _voicemessages;

        public async Task FillVoicemessagesAsync(CancellationToken cancellationToken)
        {
            await Task.Run(() =>
            {
                // The domain list is read before taking the lock; a null list or a cancelled token
                // leaves the raw collection as it was.
                var voicemessages = _applicationBase.VoicemessageHandler.VoicemessageList;
                if (voicemessages is null || cancellationToken.IsCancellationRequested)
                    return;

                // Clear and copy happen under the lock, so a refresh, badge reset or delete on
                // this list waits until the collection is complete.
                _s_mutexVoicemessages.Wait();
                _voicemessagesRaw.Clear();
                foreach (var item in voicemessages)
                {
                    _voicemessagesRaw.Add(item);
                    // One contact lookup per voicemail; the callback attaches the contacts found
                    // to that item, so names can appear after the list is shown.
                    ContactRepository.Instance().FindForNumberInBackground(item.CallerNumber, item, VoicemessageNumberReverseLookupCallback);
                }
                _s_mutexVoicemessages.Release();
            });

            if (cancellationToken.IsCancellationRequested)
                return;

            // Refresh runs on the UI thread; because the refresh method is async void, awaiting
            // the dispatcher operation only waits until it first yields.
            await Application.Current.Dispatcher.BeginInvoke(RefreshVoicemessagesView);
            // The voicemail badge is cleared only when the page is showing and the voicemail tab
            // is the active one.
            if (VoicemessagesVisible && _applicationBaseUI.GlobalViewModel.CallhistoryPageVisible)
                await ResetVoicemessageBadgeAsync();
        }

        public CollectionView Callhistory => _callhistory;

        public async Task FillCallhistoryAsync(CancellationToken cancellationToken)
        {
            await Task.Run(() =>
            {
                var items = _applicationBase.CallHistory.CallHistoryList;
                if (items is null || cancellationToken.IsCancellationRequested)
                    return;

                s_mutexCallhistory.Wait();
                _callhistoryRaw.Clear();
                foreach (var item in items)
                {
                    // No lookup is started here; call history lookups happen in the filter, for
                    // accepted items only.
                    _callhistoryRaw.Add(item);
                }
                s_mutexCallhistory.Release();
            });

            if (cancellationToken.IsCancellationRequested)
                return;

            await Application.Current.Dispatcher.BeginInvoke(RefreshCallhistoryView);
            // Mirror of the voicemail case: the badge is cleared when the page is showing and the
            // call history tab, not voicemails, is active.
            if (_applicationBaseUI.GlobalViewModel.CallhistoryPageVisible && !VoicemessagesVisible)
                await ResetCallHistoryBadgeAsync();
        }

        /// <summary>
        /// Clears the missed-call indicator and stores the newest missed call's SentTime as a Ticks
        /// string in LastMissedCallTimestamp. An empty list leaves both untouched. A list without
        /// missed calls only clears the indicator. Any exception inside is swallowed, so the lock
        /// is still released.
        /// </summary>
        public async Task ResetCallHistoryBadgeAsync()
        {
            await s_mutexCallhistory.WaitAsync();
            if (_callhistoryRaw is not null && _callhistoryRaw.Count > 0)
            {
                try
                {
                    _applicationBase.EVENTS.RaiseMissedCallsAvailable(false);
                    if (_callhistoryRaw.Where(item => item.Status == CallStatusType.Missed).Count() > 0)
                    {
                        DateTime latestMissedCall = _callhistoryRaw.Where(item => item.Status == CallStatusType.Missed).Select(item => item.SentTime).Max();
                        SettingsController.SetGlobal("LastMissedCallTimestamp", latestMissedCall.Ticks.ToString());
                    }
                }
                catch (Exception)
                {
                }
            }
            s_mutexCallhistory.Release();
        }
        /// <summary>
        /// Voicemail counterpart of ResetCallHistoryBadgeAsync: it uses the newest voicemail of any
        /// kind and stores its Ticks under LastVoicemessageTimestamp.
        /// </summary>
        public async Task ResetVoicemessageBadgeAsync()
        {
            await _s_mutexVoicemessages.WaitAsync();

            if (_voicemessagesRaw is not null && _voicemessagesRaw.Count > 0)
            {
                try
                {
                    _applicationBase.EVENTS.RaiseMissedVoicemessagesAvailable(false);
                    if (_voicemessagesRaw.Count > 0)
                    {
                        DateTime latestVoicemessage = _voicemessagesRaw.Select(item => item.SentTime).Max();
                        SettingsController.SetGlobal("LastVoicemessageTimestamp", latestVoicemessage.Ticks.ToString());
                    }
                }
                catch (Exception)
                {
                }
            }

            _s_mutexVoicemessages.Release();
        }

        /// <summary>
        /// A contact change only re-runs the filter; each accepted item queues a fresh lookup
        /// there, so names pick up the change.
        /// </summary>
        private void OnContactRepositoryChanged(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(RefreshCallhistoryView);
        }

        /// <summary>
        /// Async void event handler: it clears under the lock, releases it, then refills without
        /// awaiting. The refill takes the lock again itself, so other work on the list can run
        /// between the clear and the refill.
        /// </summary>
        private async void OnCalllistUpdate(object sender, EventArgs e)
        {
            await s_mutexCallhistory.WaitAsync();
            _callhistoryRaw.Clear();
            s_mutexCallhistory.Release();
            FillCallhistoryAsync(_applicationBase.ApplicationShutdowncancellationToken);
        }

        /// <summary>
        /// Unlike the call list handler, this waits synchronously for the lock on the thread that
        /// raised the event.
        /// </summary>
        private void OnVoicemessagesUpdate(object sender, EventArgs e)
        {
            _s_mutexVoicemessages.Wait();
            _voicemessagesRaw.Clear();
            _s_mutexVoicemessages.Release();
            FillVoicemessagesAsync(_applicationBase.ApplicationShutdowncancellationToken);
        }

        /// <summary>
        /// userData is the item handed to FindForNumberInBackground by the filter; the cast throws
        /// if anything else is passed.
        /// </summary>
        public void HistoryNumberReverseLookupCallback(object userData, List<ContactNextGeneration> contacts)
        {
            CallHistoryItem historyItem = (CallHistoryItem)userData;
            historyItem.SetContacts(contacts);
        }

        public void VoicemessageNumberReverseLookupCallback(object userData, List<ContactNextGeneration> contacts)
        {
            VoicemessageItem vmItem = (VoicemessageItem)userData;
            vmItem.SetContacts(contacts);
        }

        private bool CallhistoryFilter(object item)
        {
            CallHistoryItem historyItem = (CallHistoryItem)item;

            // Check if history item is too old
            int maxAge = _applicationBase.Settings.GetIntValue(typeof(SettingTimeCallhistoryItems)) ?? -1;
            // -1, also used when the setting is null, means no age limit; the value is in hours,
            // so 48 rejects items sent more than 172800 seconds ago.
            if (maxAge != -1)
            {
                // Item is already older than limit, return here
                if ((DateTime.Now - historyItem.SentTime).TotalSeconds > maxAge * 3600)
                    return false;
            }

            // Stop here if number of history item is exceeding the limit
            if (_callhistoryFilterCount >=
                _applicationBase.Settings.GetIntValue(typeof(SettingNumCallhistoryItems)))
                return false;

            // Reaching here means the item passed the age check and the count check. The count
            // check compares the limit with the number accepted so far in this pass, so with a
            // limit of 50 the 51st accepted item and later ones are dropped. A null limit makes
            // that lifted comparison false, so no cap applies.
            bool retValue = false;
            // Missed calls show only under All and Missed; In and Out exclude them, so a missed
            // incoming call is rejected by In. Any other filter value rejects every item.
            switch (_callHistoryFilter)
            {
                case CallHistory.FilterType.All:
                    retValue = true;
                    break;
                case CallHistory.FilterType.Missed:
                    retValue = historyItem.Status == CallStatusType.Missed;
                    break;
                case CallHistory.FilterType.In:
                    retValue = historyItem.Status != CallStatusType.Missed && historyItem.Direction == DirectionType.In;
                    break;
                case CallHistory.FilterType.Out:
                    retValue = historyItem.Status != CallStatusType.Missed && historyItem.Direction == DirectionType.Out;
                    break;
            }

            if (retValue)
            {
                // Every accepted item starts a new background lookup on each refresh; its callback
                // sets the item's contacts.
                ContactRepository.Instance().FindForNumberInBackground(historyItem.Number, historyItem, HistoryNumberReverseLookupCallback);
            }

            if (retValue)
            {
                // Only accepted items count, so rejected ones don't use up the item limit.
                _callhistoryFilterCount++;
            }
            return retValue;
        }

        /// <summary>
        /// Accepts every voicemail; the cast throws if the view holds anything other than a
        /// VoicemessageItem.
        /// </summary>
        private bool VoicemessagesFilter(object item)
        {
            _ = (VoicemessageItem)item;
            return true;
        }

        /// <summary>
        /// Async void, reached through the dispatcher or the filter setter. The count is zeroed
        /// under the lock right before Refresh, because the filter increments it for each accepted
        /// item during that pass.
        /// </summary>
        private async void RefreshCallhistoryView()
        {
            await s_mutexCallhistory.WaitAsync();
            _callhistoryFilterCount = 0;
            _callhistory.Refresh();
            s_mutexCallhistory.Release();
            // Raised after the lock is released so bindings re-read the refreshed view.
            OnPropertyChanged("Callhistory");
        }

        private async void RefreshVoicemessagesView()
        {
            await _s_mutexVoicemessages.WaitAsync();
            _voicemessages.Refresh();
            _s_mutexVoicemessages.Release();
            OnPropertyChanged("Voicemessages");
        }

        public bool VoicemessagesVisible
        {
            get
            {
                return _voicemessagesVisible;
            }
            set
            {
                _voicemessagesVisible = value;
                OnPropertyChanged("VoicemessagesVisible");

                // Switching tabs clears the badge of the tab now shown; the returned tasks are
                // discarded.
                if (value)
                    _ = ResetVoicemessageBadgeAsync();
                else
                    _ = ResetCallHistoryBadgeAsync();
            }
        }

        /// <summary>
        /// Lets callers raise PropertyChanged for any property name they pass.
        /// </summary>
        public void UpdateBinding(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        public CallHistory.FilterType CallHistoryFilter
        {
            get { return _callHistoryFilter; }
            set
            {
                _callHistoryFilter = value;
                // Persisted as the enum's integer value before the view is re-filtered.
                _applicationBase.Settings.SetValue(typeof(SettingCallhistoryFilter), (int)value);
                OnPropertyChanged("CallHistoryFilter");
                RefreshCallhistoryView();
            }
        }

        /// <summary>
        /// Deletes one call history entry by id, or with deleteOlderItems that entry and every one
        /// sent at or before it. With entries at 10:00, 11:00 and 12:00, deleting the 11:00 one
        /// with the flag set removes 10:00 and 11:00 and keeps 12:00. An unknown id does nothing.
        /// </summary>
        public async Task DeleteCallhistoryItemAsync(int id, bool deleteOlderItems = false)
        {
            await Task.Run(async () =>
            {
                // Holds the call history lock for the whole batch, across every server await;
                // SemaphoreSlim is not tied to a thread, so the release in finally works on
                // whichever thread resumes.
                s_mutexCallhistory.Wait();
                try
                {
                if (deleteOlderItems)
                {
                    CallHistoryItem? _item = _callhistoryRaw.FirstOrDefault(k => k.Id == id);
                    if (_item is not null)
                    {
                        IEnumerable<CallHistoryItem> items = from o in _callhistoryRaw
                                                             where o.SentTime <= _item.SentTime
                                                             select o;
                        // The query is evaluated lazily over _callhistoryRaw, so it is copied
                        // first; removing from a collection while enumerating it would throw.
                        List<CallHistoryItem> itemlist = new();
                        foreach (CallHistoryItem _i in items)
                        {
                            itemlist.Add(_i);
                        }

                        foreach (CallHistoryItem item in itemlist)
                        {
                            // Both flags are set to true on the server. A null task from the
                            // service counts as done, and the local item is removed whatever the
                            // server did.
                            await (RESTWebservice.Instance().SetCallhistoryFlagsAsync(item.Id, true, true, _applicationBase.ApplicationShutdowncancellationToken) ?? Task.CompletedTask);
                            _callhistoryRaw.Remove(item);
                        }
                    }
                }
                else
                {
                    CallHistoryItem? item = _callhistoryRaw.FirstOrDefault(q => q.Id == id);
                    if (item is not null)
                    {
                        await (RESTWebservice.Instance().SetCallhistoryFlagsAsync(item.Id, true, true, _applicationBase.ApplicationShutdowncancellationToken) ?? Task.CompletedTask);
                        _callhistoryRaw.Remove(item);
                    }
                }
                }
                finally
                {
                    s_mutexCallhistory.Release();
                }
            });
        }

        /// <summary>
        /// Same selection rules as DeleteCallhistoryItemAsync, but an item is removed locally only
        /// when the server reports it deleted.
        /// </summary>
        public async Task DeleteVoicemessageItemAsync(int id, bool deleteOlderItems = false)
        {
            await Task.Run(async () =>
            {
                // Awaits the lock instead of blocking, unlike the call history delete.
                await _s_mutexVoicemessages.WaitAsync();
                try
                {
                if (deleteOlderItems)
                {
                    VoicemessageItem? _item = _voicemessagesRaw.FirstOrDefault(c => c.Id == id);
                    if (_item is not null)
                    {
                        IEnumerable<VoicemessageItem> items = from o in _voicemessagesRaw
                                                              where o.SentTime <= _item.SentTime
                                                              select o;
                        List<VoicemessageItem> itemlist = new();
                        foreach (VoicemessageItem _i in items)
                        {
                            itemlist.Add(_i);
                        }

                        foreach (VoicemessageItem item in itemlist)
                        {
                            // Voicemails are deleted on the server one at a time, in the order of
                            // the list, each before its local removal; one the server kept stays.
                            if (await (RESTWebservice.Instance().DeleteVoicemessageAsync(item.Id, _applicationBase.ApplicationShutdowncancellationToken) ?? Task.FromResult(false)))
                            {
                                _voicemessagesRaw.Remove(item);
                            }
                        }
                    }
                }
                else
                {
                    VoicemessageItem? item = _voicemessagesRaw.FirstOrDefault(q => q.Id == id);
                    if (item is not null)
                    {
                        // A null task from the service is treated as false, so the item stays in
                        // the list.
                        if (await (RESTWebservice.Instance().DeleteVoicemessageAsync(item.Id, _applicationBase.ApplicationShutdowncancellationToken) ?? Task.FromResult(false)))
                        {
                            _voicemessagesRaw.Remove(item);
                        }
                    }
                }
                }
                finally
                {
                    _s_mutexVoicemessages.Release();
                }
            });
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Handlers run on the calling thread, which for the refresh methods is the UI thread.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
