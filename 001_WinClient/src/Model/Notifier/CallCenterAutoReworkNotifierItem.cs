/*
 * Notifier list entry for a call-center auto-rework notification; it caches the current
 * application's ApplicationBase and raises property changes for bindings.
 */
using System.ComponentModel;
using WinClient.Model.Phone;

namespace WinClient.Model.Notifier
{
    public class CallCenterAutoReworkNotifierItem : NotifierItem, INotifyPropertyChanged
    {
        private ApplicationBase? applicationBase;

        public CallCenterAutoReworkNotifierItem()
        {
            // Null when there is no current App.
            applicationBase = App.Current?.ApplicationBase;
		}
        
        //Implement INotifyPropertyChanged interface
        public event PropertyChangedEventHandler? PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Fixed group sort key for ordering notifier entries.
        /// </summary>
        public static readonly string GroupSortId = "T";
    }
}
