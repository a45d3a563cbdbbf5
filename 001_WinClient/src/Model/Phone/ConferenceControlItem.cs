/*
 * Bindable model of a conference: a sorted view over the CallNotifierItem entries of its calls,
 * plus a conference call timer. AddItem and RemoveItem change the underlying collection under a
 * semaphore, and the view shows those changes in sort order. A 100 ms thread-pool tick writes the
 * elapsed time to CallTimerTime, which updates the hh:mm:ss CallTimer text only when it changes.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Data;
using System.Threading;
using System.Collections.ObjectModel;
using QUAROZO.Domain.Models.Others;
using WinClient.Model.Notifier;
using System.Runtime.CompilerServices;

namespace WinClient.Model.Phone
{
	public class ConferenceControlItem : INotifyPropertyChanged

	{
		private readonly Stopwatch _stopwatch = new Stopwatch();
        private Timer? _timer;
        private string? _callTimer;
        private TimeSpan _callTimerTime;
        
		public CollectionView? Items => _items;

        /// <summary>
        /// Static, so one semaphore serializes item changes across every ConferenceControlItem
        /// instance, not just this one.
        /// </summary>
        private static readonly SemaphoreSlim s_itemCollectionMutex = new(1, 1);

        private CollectionView _items;
		private ObservableCollection<CallNotifierItem> _itemsRaw = new ObservableCollection<CallNotifierItem>();

		public ConferenceControlItem()
        {
            // The default view wraps the raw collection, so items added to _itemsRaw appear in
            // Items in sorted order.
            _items = (CollectionView)CollectionViewSource.GetDefaultView(_itemsRaw);
            SetItemsViewSort();
        }

        private void SetItemsViewSort()
        {
            if (_items != null)
            {
                _items.SortDescriptions.Clear();
                // Entries sort ascending by GroupSortId, then descending by ItemSortId within a
                // group.
                _items.SortDescriptions.Add(new SortDescription("GroupSortId", ListSortDirection.Ascending));

                _items.SortDescriptions.Add(new SortDescription("ItemSortId", ListSortDirection.Descending));
            }
        }


        public void AddItem(CallNotifierItem callNotifierItem)
        {
            s_itemCollectionMutex.Wait();
            
            _itemsRaw.Add(callNotifierItem);
            
            s_itemCollectionMutex.Release();
        }
        
        public void RemoveItem(int callId)
        {
            s_itemCollectionMutex.Wait();

            // Removes only the first entry whose notification carries the matching call id. The
            // break is required because removing from an ObservableCollection while enumerating it
            // throws. Each entry's NotificationInfo must be a CallNotificationRequestInfo with a
            // CallControlItem for the cast and lookup to succeed.
            foreach (var obj in _itemsRaw)
            {
                if (obj is CallNotifierItem callNotifierItem)
                {
                    if (callId == ((CallNotificationRequestInfo) callNotifierItem.NotificationInfo).CallControlItem.CallId)
                    {
                        _itemsRaw.Remove(callNotifierItem);
                        break;
                    }
                }                
            }

            s_itemCollectionMutex.Release();
        }
        
        /// <summary>
        /// Both flags are read from telephony on every get; no change notification is raised for
        /// them.
        /// </summary>
        public bool IsConferencePossible => ApplicationBaseX.Instance().Telephony.IsConferencePossible();

        public bool IsConferenceActive => ApplicationBaseX.Instance().Telephony.IsConferenceActive();

        public string? CallTimer
        {
            get { return _callTimer; }
            set
            {
                _callTimer = value;
                OnPropertyChanged("CallTimer");
            }
        }

        public TimeSpan CallTimerTime
        {
            get
            {
                return _callTimerTime;
            }
            set
            {
                _callTimerTime = value;
                var txt = _callTimerTime.ToString(@"hh\:mm\:ss");
                if (txt != _callTimer)
                {
                    CallTimer = txt;
                }
            }
        }


        public void StartCallTimer()
        {
            if (_timer == null)
            {
                _stopwatch.Restart();
                _timer = new Timer(CallTimerTick, null, 0, 100);
            }
        }

        public void StopCallTimer()
        {
            _stopwatch.Stop();
            // Clearing the field lets a later StartCallTimer create a new timer and restart the
            // stopwatch from zero.
            if (_timer != null) { _timer.Dispose(); _timer = null; }
        }

        private void CallTimerTick(Object? o)
        {
            CallTimerTime = _stopwatch.Elapsed;
        }

        //Implement INotifyPropertyChanged interface
        public event PropertyChangedEventHandler? PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            //Raise event
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
