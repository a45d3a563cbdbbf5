/*
 * Backs the notification settings page: whether to play a notification sound, which sound file to
 * use, and three auto-subscription options. Initialize reads these from _applicationBase.Settings
 * and must run before any property is read, since every field starts null. Only the sound file
 * gets a typed copy, which its setter edits and stores through Settings.SetValue. The other
 * options are exposed solely as Setting objects, with no setter in this class.
 */
using System.ComponentModel;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Services.Outlook;
using Newtonsoft.Json;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using Microsoft.Win32;

namespace WinClient.ViewModel.Settings
{
    public class NotificationViewModel : INotifyPropertyChanged
    {
        private ApplicationBaseX _applicationBase;
        public SettingsViewModel _baseViewModel = null;

        Setting _playNotifySound = null;
        Setting _notificationSoundFileSetting = null;
        string _notificationSoundFile = null;

        Setting _autoSubscriptionAll = null;
        Setting _autoSubscriptionCustomer = null;
        Setting _autoSubscriptionWebphone = null;

        public NotificationViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBase = applicationBase;
            _baseViewModel = baseViewModel;
        }

        public void Initialize()
        {
            _playNotifySound = _applicationBase.Settings.GetSetting(typeof(SettingPlayNotifySound));
            // A missing sound file path becomes an empty string, so the bound text is not null
            // after Initialize.
            _notificationSoundFile = _applicationBase.Settings.GetStringValue(typeof(SettingNotifySoundFile)) ?? "";
            _notificationSoundFileSetting = _applicationBase.Settings.GetSetting(typeof(SettingNotifySoundFile));

            _autoSubscriptionAll = _applicationBase.Settings.GetSetting(typeof(SettingAutoSubscriptionAll));
            _autoSubscriptionCustomer = _applicationBase.Settings.GetSetting(typeof(SettingAutoSubscriptionCustomer));
            _autoSubscriptionWebphone = _applicationBase.Settings.GetSetting(typeof(SettingAutoSubscriptionWebphone));
        }

        public Setting PlayNotifySound
        {
            get { return _playNotifySound; }
        }
        public Setting NotificationSoundFileSetting
        {
            get { return _notificationSoundFileSetting; }
        }
        /// <summary>
        /// The setter raises PropertyChanged before storing the value. The path is saved as given,
        /// and nothing here checks that the file exists.
        /// </summary>
        public string NotificationSoundFile
        {
            get { return _notificationSoundFile; }
            set
            {
                _notificationSoundFile = value;
                OnPropertyChanged("NotificationSoundFile");
                _applicationBase.Settings.SetValue(typeof(SettingNotifySoundFile), value);
            }
        }

        public Setting AutoSubscriptionAll
        {
            get { return _autoSubscriptionAll; }
        }
        public Setting AutoSubscriptionCustomer
        {
            get { return _autoSubscriptionCustomer; }
        }
        public Setting AutoSubscriptionWebphone
        {
            get { return _autoSubscriptionWebphone; }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public helper that raises PropertyChanged when a handler is attached and otherwise does
        /// nothing.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }

}
