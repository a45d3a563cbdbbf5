/*
 * Bindable presence menu entry whose Label and Active setters each raise a property change.
 */
using System.ComponentModel;

namespace WinClient.Model.Other
{
	public class PresenceMenuItem : INotifyPropertyChanged
	{
		private string? _label;

		public string? Label
		{
			get { return _label; }
			set
			{
				_label = value;
				OnPropertyChanged("Label");
			}
		}

		private bool _active;

		public bool Active
		{
			get { return _active; }
			set
			{
				_active = value;
				OnPropertyChanged("Active");
			}
		}

		/// <summary>
		/// Writes the backing fields directly, so no change events fire while the item is being
		/// built.
		/// </summary>
		public PresenceMenuItem(string label, bool active)
		{
			_label = label;
			_active = active;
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
