/*
 * A WPF view model for a call center screen that keeps a name-sorted list of queues with summary
 * totals, and a paged call history list read from a REST service under queue, time and callback
 * filters. The constructor starts the queue load and the first history page without awaiting them,
 * then subscribes to queue changed and removed events that patch both lists in place.
 * `_currentPage` is the shared paging state: -1 means nothing is loaded, each filter setter resets
 * it to -1 and reloads, and `LoadNextPage` appends the next page. The summary totals are
 * recomputed from the queues after a load or a queue change, and history work is skipped when the
 * API version is below 230.
 */
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Domain.Models.CallCenter;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.CallCenter;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Language;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using WinClient.Tools;

namespace WinClient.ViewModel
{
    public class CallCenterViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Used only to log failures of the call history request in `GetQueueLogEntriesAsync`.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ApplicationBaseX _applicationBase;

        /// <summary>
        /// The raw lists receive every addition, removal and in-place update; the `CollectionView`
        /// fields below wrap them for binding.
        /// </summary>
        private ObservableCollection<CallCenterQueue> _queuesRaw = new AsyncObservableCollection<CallCenterQueue>();
        private ObservableCollection<QueueCallHistoryItem> _queueCallLogsRaw = new AsyncObservableCollection<QueueCallHistoryItem>();

        /// <summary>
        /// Used as the page size for `FillQueueHistoryAsync` and as the unit for the refresh size
        /// in `OnCallCenterQueueChanged`.
        /// </summary>
        private const int CALLLOGS_PAGESIZE = 20;
        private CollectionView _queues;
        private CollectionView _queueCallLogs;
        /// <summary>
        /// Id 0 stands for all queues: `CreateQueueFilter` then sends an empty id list, and the
        /// change handler refreshes history for any queue.
        /// </summary>
        private QueueFilter _currentQueueFilter;
        private CallbackTypeFilter _currentCallbackTypeFilter;
        private TimeFilter _currentTimeFilter;

        /// <summary>
        /// The constructor adds the Id 0 entry for all queues, and `FillQueuesAsync` appends one
        /// entry per loaded queue.
        /// </summary>
        private List<QueueFilter> _queueFilterList = new List<QueueFilter>();
        private List<TimeFilter> _timeFilterList = new List<TimeFilter>();
        private List<CallbackTypeFilter> _callbackTypeFilterList = new List<CallbackTypeFilter>();

        private int _activeQueueCount;
        private int _callCount;
        private int _pausedCount;
        private int _reworkingCount;
        private TimeSpan _callTime;
        private TimeSpan _pausedTime;
        private TimeSpan _reworkingTime;
        /// <summary>
        /// -1 means no page is loaded yet. `FillQueueHistoryAsync` clears the history when it sees
        /// -1 and increments before each request, so the first request is page 0.
        /// </summary>
        private int _currentPage = -1;

        /// <summary>
        /// The semaphore is static, so it is shared by every instance and serializes the
        /// clear-and-refill of `_queuesRaw` in `FillQueuesAsync`.
        /// </summary>
        private static readonly SemaphoreSlim s_mutexQueues = new SemaphoreSlim(1, 1);

        public CallCenterViewModel(ApplicationBaseX applicationBase)
        {
            _applicationBase = applicationBase;

            // Each filter list holds every enum value, in declaration order, as the choices
            // offered to bindings.
            _timeFilterList = Enum.GetValues(typeof(TimeFilter)).Cast<TimeFilter>().ToList();
            _currentTimeFilter = TimeFilter.All;

            _callbackTypeFilterList = Enum.GetValues(typeof(CallbackTypeFilter)).Cast<CallbackTypeFilter>().ToList();
            // Initially only entries with a requested callback are listed, until the user picks
            // another callback filter.
            _currentCallbackTypeFilter = CallbackTypeFilter.CallbackRequested;

            
            // The view wraps `_queuesRaw` and sorts it by the queue's Name property in ascending
            // order.
            _queues = (CollectionView)CollectionViewSource.GetDefaultView(_queuesRaw);
            _queues.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            // The task is discarded, so the constructor returns before any queue arrives.
            _ = FillQueuesAsync(_applicationBase.ApplicationShutdowncancellationToken);

            _queueFilterList.Add(new QueueFilter()
            {
                Id = 0,
                Name = Localization.GetString("Common_Filter_QueueAll")
            });
            // `_currentQueueFilter` must not be null, because the `CurrentQueueFilter` setter
            // reads its Id.
            _currentQueueFilter = _queueFilterList[0];

            _queueCallLogs = (CollectionView)CollectionViewSource.GetDefaultView(_queueCallLogsRaw);
            // `_currentPage` is still -1 here, so this call clears the list and requests page 0.
            _ = FillQueueHistoryAsync(_applicationBase.ApplicationShutdowncancellationToken);
            

            _applicationBase.EVENTS.CallCenterQueueChanged += OnCallCenterQueueChanged;
            _applicationBase.EVENTS.CallCenterQueueRemoved += OnCallCenterQueueRemoved;
        }

        public CollectionView Queues
        {
            get { return _queues; }
        }

        public CollectionView QueueCallLogs
        {
            get { return _queueCallLogs; }
        }

        public List<QueueFilter> QueueFilterList
        {
            get { return _queueFilterList; }
        }

        public List<TimeFilter> TimeFilterList
        {
            get { return _timeFilterList; }
        }

        public List<CallbackTypeFilter> CallbackTypeFilterList
        {
            get { return _callbackTypeFilterList; }
        }

        /// <summary>
        /// Matches by Id, so the removed object does not need to be the instance held in the list.
        /// A queue that is not present is ignored.
        /// </summary>
        private void OnCallCenterQueueRemoved(CallCenterQueue queue)
        {
            var tmpQueue = _queuesRaw.FirstOrDefault(q => q.Id == queue.Id);
            if (tmpQueue != null)
            {
                _queuesRaw.Remove(tmpQueue);
            }

            // remove associated call history (when we swallow a queue and subsequently remove it)
            var associatedItems = _queueCallLogsRaw.Where(q => q.QueueId == queue.Id).ToList();
            foreach (var item in associatedItems)
            {
                _queueCallLogsRaw.Remove(item);
            }

            
        }

        /// <summary>
        /// An async void event handler. It updates a known queue in place or adds a new one,
        /// recomputes the summary, and then refreshes the history entries of that queue.
        /// </summary>
        private async void OnCallCenterQueueChanged(CallCenterQueue queue)
        {
            var existingQueue = _queuesRaw.FirstOrDefault(q => q.Id == queue.Id);
            if (existingQueue != null)
            {
                existingQueue.UpdateWith(queue);
            }
            else
            {
                // `Invoke` runs the add synchronously on the UI thread, so the queue is in the
                // list before `UpdateSummary` reads it.
                System.Windows.Application.Current.Dispatcher.Invoke(() => {
                    _queuesRaw.Add(queue);
                });
            }

            UpdateSummary();

            // Below API version 230 no history is loaded, but the summary above has already been
            // updated.
            if (_applicationBase.RESTVersion.ApiVersion < 230)
            {
                return;
            }

            // Entries of another queue do not belong in a list filtered to a single queue.
            if (_currentQueueFilter != null && _currentQueueFilter.Id != 0 && _currentQueueFilter.Id != queue.Id)
            {
                return;
            }

            // The refresh re-reads as many entries as the pages loaded so far hold, including
            // the current one. For example, with _currentPage at 2 it requests 60 items. The size
            // is capped at 500, which is reached once _currentPage is 24.
            int newPagesize = (_currentPage + 1) * CALLLOGS_PAGESIZE;
            // Always starts at page 0 and is restricted to this one queue, whatever the current
            // queue filter; the time and callback filters still apply through the fields. A null
            // result means the request failed and was logged.
            var updatedQueueCallHistoryItems = await GetQueueLogEntriesAsync(0, newPagesize <= 500 ? newPagesize : 500, new QueueFilter() { Id = queue.Id });
            if (updatedQueueCallHistoryItems != null)
            {
                foreach (var item in updatedQueueCallHistoryItems)
                {
                    // Entries are matched by CallLogId. Known entries are updated in place, and
                    // unknown ones are appended at the end, since the history view has no sort.
                    var existingQueueCallHistoryItem = _queueCallLogsRaw.FirstOrDefault(q => q.CallLogId == item.CallLogId);
                    if (existingQueueCallHistoryItem != null)
                    {
                        existingQueueCallHistoryItem.UpdateWith(item);
                    }
                    else
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() => {
                            _queueCallLogsRaw.Add(item);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Returns a start date as yyyy-MM-dd taken from the local clock, followed by T00:00:00Z.
        /// For LastSeven this is the date seven days before the local date. All, and any unlisted
        /// value, return an empty string.
        /// </summary>
        private string CreateTimeFilterString(TimeFilter timeFilter)
        {
            string filterString = "";

            switch (timeFilter)
            {
                case TimeFilter.All:
                    filterString = "";
                    break;

                case TimeFilter.Today:
                    filterString = DateTime.Now.ToString("yyyy-MM-dd") + "T00:00:00Z";
                    break;

                case TimeFilter.LastSeven:
                    filterString = DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd") + "T00:00:00Z";
                    break;

                case TimeFilter.LastThirty:
                    filterString = DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd") + "T00:00:00Z";
                    break;
                default:
                    break;
            }

            return filterString;
        }

        /// <summary>
        /// A null filter or Id 0 gives an empty list, which places no restriction on queues; any
        /// other Id gives a one-element list.
        /// </summary>
        private List<int> CreateQueueFilter(QueueFilter queueFilter)
        {
            var filterItems = new List<int>();
            if (queueFilter != null && queueFilter.Id != 0)
            {
                filterItems.Add(queueFilter.Id);
            }
            return filterItems;
        }

        private List<CallerHistoryInfoCallbackStatusType> CreateCallerHistoryInfoCallbackStatusFilter(CallbackTypeFilter filter)
        {
            // All, and any value not listed, leaves the list empty, so the callback status
            // is not restricted.
            var filterItems = new List<CallerHistoryInfoCallbackStatusType>();
            switch (filter)
            {
                case CallbackTypeFilter.All:
                    break;
                case CallbackTypeFilter.CallbackRequested:
                    filterItems.Add(CallerHistoryInfoCallbackStatusType.CallbackRequested);
                    break;
                case CallbackTypeFilter.CallbackCompleted:
                    filterItems.Add(CallerHistoryInfoCallbackStatusType.CallbackCompleted);
                    break;
                case CallbackTypeFilter.CallbackInProgress:
                    filterItems.Add(CallerHistoryInfoCallbackStatusType.CallbackInProgress);
                    break;
                default:
                    break;
            }
            return filterItems;
        }


        /// <summary>
        /// Returns one page of history entries for the context id and the given queue filter, using
        /// the current time and callback filters. Every exception, including a failing `int.Parse`
        /// of the context or a cancellation, is logged, and the method returns null.
        /// </summary>
        private async Task<ICollection<QueueCallHistoryItem>> GetQueueLogEntriesAsync(int currentPage, int pagesize, QueueFilter queueFilter)
        {
            try
            {
                // The shutdown token is passed here, so every caller's request ends when the
                // application shuts down.
                var queueCallHistoryItems = await RESTWebservice.Instance().FindQueueLogEntriesAsync(
                    int.Parse(_applicationBase.MyContext),
                    currentPage,
                    pagesize,
                    new List<string>(),
                    "",
                    new List<QueueLogSearchTextAttributeType>(),
                     CreateTimeFilterString(_currentTimeFilter),
                     "",
                     null,
                     null,
                     CreateQueueFilter(queueFilter),
                     new List<QueueCallStatusType>(),
                     CreateCallerHistoryInfoCallbackStatusFilter(_currentCallbackTypeFilter),
                     _applicationBase.ApplicationShutdowncancellationToken,
                     false);

                return queueCallHistoryItems;
            }
            catch (Exception ex)
            {
                log.Error("Error reading queue log entries", ex);
            }

            return null;
        }

        /// <summary>
        /// Loads the next page and appends it, or, when `_currentPage` is -1, clears the list and
        /// loads page 0. Below API version 230 it returns before touching any state.
        /// </summary>
        public async Task FillQueueHistoryAsync(CancellationToken cancellationToken)
        {
            if (_applicationBase.RESTVersion.ApiVersion < 230)
            {
                return;
            }

            if (_currentPage == -1)
            {
                _queueCallLogsRaw.Clear();
            }

            // The page index advances before the request, so a null result still moves the next
            // call on to the following page. Example: from -1 this requests page 0, and the next
            // call requests page 1.
            var queueCallHistoryItems = await GetQueueLogEntriesAsync(++_currentPage, CALLLOGS_PAGESIZE, _currentQueueFilter);
            if (queueCallHistoryItems != null)
            {
                foreach (var item in queueCallHistoryItems)
                {
                    _queueCallLogsRaw.Add(item);
                }
            }
        }

        /// <summary>
        /// Loads all queues on a pool thread and fills `_queuesRaw` and `_queueFilterList`, then
        /// recomputes the summary. A null result or a cancellation leaves the queues untouched.
        /// </summary>
        public async Task FillQueuesAsync(CancellationToken cancellationToken)
        {
            await Task.Run(async () =>
            {
                var queues = await CallCenter.LoadAllQueuesAsync(cancellationToken);
                if (queues == null)
                {
                    return;
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // Holding the semaphore keeps the clear and the refill together, so another fill
                // cannot interleave its items.
                await s_mutexQueues.WaitAsync();
                _queuesRaw.Clear();
                foreach (var queue in queues)
                {
                    _queuesRaw.Add(queue);
                    // Filter entries are appended; `_queueFilterList` itself is not cleared here.
                    _queueFilterList.Add(new QueueFilter()
                    {
                        Id = queue.Id,
                        Name = queue.Name,
                    });
                }
                s_mutexQueues.Release();
            });

            // Checked again after the pool work, so no summary is raised once shutdown has
            // started.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            UpdateSummary();
        }

        /// <summary>
        /// Appends the next page with the current filters; the task is discarded.
        /// </summary>
        public void LoadNextPage()
        {
            _ = FillQueueHistoryAsync(_applicationBase.ApplicationShutdowncancellationToken);
        }

        /// <summary>
        /// Recomputes every total from scratch over `_queuesRaw`. Example: queues that are Active,
        /// Paused and Offline give an ActiveQueueCount of 2, a PausedCount of 1 and a
        /// ReworkingCount of 0.
        /// </summary>
        private void UpdateSummary()
        {
            int activeQueueCount = 0;
            int callCount = 0;
            int pausedCount = 0;
            int reworkingCount = 0;
            TimeSpan pausedTime = TimeSpan.Zero;
            TimeSpan reworkingTime = TimeSpan.Zero;
            TimeSpan callTime = TimeSpan.Zero;

            foreach (var queue in _queuesRaw)
            {
                // Every status except Offline and unknown values counts as active. Reworking
                // and Paused are counted a second time in their own totals.
                switch (queue.Status)
                {
                    case CallCenterAgentStatusType.Active:
                        activeQueueCount++;
                        break;

                    case CallCenterAgentStatusType.Reworking:
                        activeQueueCount++;
                        reworkingCount++;
                        break;

                    case CallCenterAgentStatusType.Offline:
                        break;

                    case CallCenterAgentStatusType.Paused:
                        activeQueueCount++;
                        pausedCount++;
                        break;

                    default:
                        break;
                }

                // The call and time totals are summed over every queue, whatever its status,
                // including Offline ones.
                callCount += queue.TotalCallsCount;
                callTime += queue.TotalCallsTime;
                pausedTime += queue.TotalPauseTime;
                reworkingTime += queue.TotalReworkingTime;
            }

            // Each setter raises its own change notification, so one update raises seven.
            ActiveQueueCount = activeQueueCount;
            CallCount = callCount;
            PausedCount = pausedCount;
            ReworkingCount = reworkingCount;
            CallTime = callTime;
            PausedTime = pausedTime;
            ReworkingTime = reworkingTime;
        }


        /// <summary>
        /// Filters are compared by Id, so another instance with the same Id changes nothing. A null
        /// value throws at the Id read. A change resets paging and reloads from page 0.
        /// </summary>
        public QueueFilter CurrentQueueFilter
        {
            get { return _currentQueueFilter; }
            set
            {
                if (value.Id != _currentQueueFilter.Id)
                {
                    _currentQueueFilter = value;
                    OnPropertyChanged("CurrentQueueFilter");
                    _currentPage = -1;
                    _ = FillQueueHistoryAsync(_applicationBase.ApplicationShutdowncancellationToken);
                }
            }
        }

        /// <summary>
        /// Setting a different value resets paging to -1 and reloads the history from page 0 under
        /// the new callback filter.
        /// </summary>
        public CallbackTypeFilter CurrentCallbackTypeFilter
        {
            get { return _currentCallbackTypeFilter; }
            set
            {
                if (value != _currentCallbackTypeFilter)
                {
                    _currentCallbackTypeFilter = value;
                    OnPropertyChanged("CurrentCallbackTypeFilter");
                    _currentPage = -1;
                    _ = FillQueueHistoryAsync(_applicationBase.ApplicationShutdowncancellationToken);
                }
            }
        }

        /// <summary>
        /// Setting a different value resets paging to -1 and reloads the history from page 0; the
        /// next request computes its start date from this filter.
        /// </summary>
        public TimeFilter CurrentTimeFilter
        {
            get { return _currentTimeFilter; }
            set
            {
                if (value != _currentTimeFilter)
                {
                    _currentTimeFilter = value;
                    OnPropertyChanged("CurrentTimeFilter");
                    _currentPage = -1;
                    _ = FillQueueHistoryAsync(_applicationBase.ApplicationShutdowncancellationToken);
                }
            }
        }

        /// <summary>
        /// The summary setters raise a change notification on every set, even when the value is
        /// unchanged.
        /// </summary>
        public int ActiveQueueCount
        {
            get
            {
                return _activeQueueCount;
            }
            set
            {
                _activeQueueCount = value;
                OnPropertyChanged("ActiveQueueCount");
            }
        }

        public int CallCount
        {
            get
            {
                return _callCount;
            }
            set
            {
                _callCount = value;
                OnPropertyChanged("CallCount");
            }
        }

        public int PausedCount
        {
            get
            {
                return _pausedCount;
            }
            set
            {
                _pausedCount = value;
                OnPropertyChanged("PausedCount");
            }
        }

        public int ReworkingCount
        {
            get
            {
                return _reworkingCount;
            }
            set
            {
                _reworkingCount = value;
                OnPropertyChanged("ReworkingCount");
            }
        }

        public TimeSpan CallTime
        {
            get
            {
                return _callTime;
            }
            set
            {
                _callTime = value;
                OnPropertyChanged("CallTime");
            }
        }

        public TimeSpan PausedTime
        {
            get
            {
                return _pausedTime;
            }
            set
            {
                _pausedTime = value;
                OnPropertyChanged("PausedTime");
            }
        }

        public TimeSpan ReworkingTime
        {
            get
            {
                return _reworkingTime;
            }
            set
            {
                _reworkingTime = value;
                OnPropertyChanged("ReworkingTime");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional call makes raising an event with no subscribers a no-op.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
