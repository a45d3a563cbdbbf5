/*
 * Holds the single text line shown in the main display and notifies bindings when it changes; the
 * ApplicationBase passed in is only stored.
 */
using System.ComponentModel;
using WinClient.Model;

namespace WinClient.ViewModel
{
	public class MainViewModel : INotifyPropertyChanged
	{
		private ApplicationBase _applicationBase;

		private string _displayMainLine;

		public string DisplayMainLine
		{
			get
			{
				return _displayMainLine;
			}
			set
			{
				_displayMainLine = value;
				OnPropertyChanged("DisplayMainLine");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;


		public MainViewModel(ApplicationBase applicationBase)
		{
			_applicationBase = applicationBase;
		}

		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

}
