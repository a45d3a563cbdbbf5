/*
 * Notifier list entry for a conference; it caches the current application's ApplicationBase, which
 * is null without a current App, and raises property changes for bindings.
 */
using System.ComponentModel;
using WinClient.Model.Phone;

namespace WinClient.Model.Notifier
{
	public class ConferenceNotifierItem : NotifierItem, INotifyPropertyChanged
	{
		private ApplicationBase? applicationBase;

		public ConferenceNotifierItem()
		{
			applicationBase = App.Current?.ApplicationBase;
		}

		//Implement INotifyPropertyChanged interface
		public event PropertyChangedEventHandler? PropertyChanged;
		public void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public static readonly string GroupSortId = "D";
    }
}
