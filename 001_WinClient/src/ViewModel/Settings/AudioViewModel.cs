/*
 * Stores the WinClient ApplicationBase and parent SettingsViewModel passed in and provides change
 * notification, but exposes no settings of its own, and its Initialize does nothing.
 */
using QUAROZO.Domain.Models.Audio;
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using System.ComponentModel;
using WinClient.Model;

namespace WinClient.ViewModel.Settings
{
    public class AudioViewModel : INotifyPropertyChanged
    {
        private WinClient.Model.ApplicationBase _applicationBase = null;
        public SettingsViewModel _baseViewModel;

        public AudioViewModel(WinClient.Model.ApplicationBase applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBase = applicationBase;
            _baseViewModel = baseViewModel;
        }

        public void Initialize()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so code outside this class can raise PropertyChanged for any property name;
        /// nothing happens when no handler is attached.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
