/*
 * Notifier list entry for a single call. It listens to the application-wide CallStateChanged event
 * and turns each one into a CurrentCallState property change, so bindings re-read the state.
 */
using System.ComponentModel;
using QUAROZO.Domain.Models.Others;

namespace WinClient.Model.Notifier
{
	public class CallNotifierItem : NotifierItem, INotifyPropertyChanged
	{
		public CallNotifierItem()
        {
			ApplicationBaseX.Instance().EVENTS.CallStateChanged += OnCallStateChanged;
		}

		private void OnCallStateChanged(AppEvents.CallStateChangedEventArgs e)
		{
			OnPropertyChanged("CurrentCallState");
		}

		//Implement INotifyPropertyChanged interface
		public event PropertyChangedEventHandler? PropertyChanged;
		public void OnPropertyChanged(string propertyName)
		{
			//Raise event
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Fixed group sort key for ordering notifier entries.
		/// </summary>
		public static readonly string GroupSortId = "H";
    }
}
