/*
 * Exposes the Outlook presence options of the apps-and-devices settings page to data binding. The
 * constructor only stores the application base and parent view model. Initialize must run next,
 * because it loads every Setting object and the stored instant-message status; until then the
 * Setting properties return null. Most options are passed through as Setting objects for the view
 * to bind to directly. The instant-message status is held as a plain string and shown as two
 * boolean choices, whose setters write the new value back through Settings.SetValue.
 */
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using System.ComponentModel;
using WinClient.Model;

namespace WinClient.ViewModel.Settings
{
    public class AppsAndDevicesSettingsViewModel : INotifyPropertyChanged
    {
        private ApplicationBaseX _applicationBase = null;

        public SettingsViewModel _baseViewModel;

        private Setting _imText;
        private Setting _imStatusSetting;
        private string _imStatus;
        private Setting _privateText;
        private Setting _enableOutlookPresence;
        private Setting _showDetails;
        private Setting _showDateTime;
        private Setting _showEndTime;
        private Setting _showPrivate;
        private Setting _showFree;

        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public AppsAndDevicesSettingsViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBase = applicationBase;
            _baseViewModel = baseViewModel;
        }

        public void Initialize()
        {
            _enableOutlookPresence = _applicationBase.Settings.GetSetting(typeof(SettingEnableOutlookPresence));
            _imText = _applicationBase.Settings.GetSetting(typeof(SettingOutlookPresenceIMText));

            _showDetails = _applicationBase.Settings.GetSetting(typeof(SettingOutlookPresenceShowDetails));
            _showDateTime = _applicationBase.Settings.GetSetting(typeof(SettingOutlookPresenceShowDateTime));
            _showEndTime = _applicationBase.Settings.GetSetting(typeof(SettingOutlookPresenceShowEndTime));


            // A missing stored status becomes an empty string, so neither ImStatusDnd nor
            // ImStatusAway reads true until one is chosen; the Setting object for the same key is
            // loaded separately on the next line.
            _imStatus = _applicationBase.Settings.GetStringValue(typeof(SettingOutlookPresenceIMStatus)) ?? string.Empty;
            _imStatusSetting = _applicationBase.Settings.GetSetting(typeof(SettingOutlookPresenceIMStatus));

            _showPrivate = _applicationBase.Settings.GetSetting(typeof(SettingOutlookPresenceShowPrivate));
            _showFree = _applicationBase.Settings.GetSetting(typeof(SettingOutlookPresenceShowFree));
            _privateText = _applicationBase.Settings.GetSetting(typeof(SettingOutlookPresenceIMTextPrivate));
        }

        public Setting ImText { get => _imText; }
        public Setting ImStatusSetting { get => _imStatusSetting; }

        public bool ImStatusDnd
        {
            get => _imStatus == "dnd";
            set
            {
                // Only assigning true has an effect; assigning false is ignored, so deselecting
                // this choice leaves the stored status as it is.
                if (value == true)
                {
                    _imStatus = "dnd";
                    OnPropertyChanged(nameof(ImStatusDnd));
                    _applicationBase.Settings.SetValue(typeof(SettingOutlookPresenceIMStatus), _imStatus);
                }
            }
        }
        public bool ImStatusAway
        {
            get => _imStatus == "away";
            set
            {
                if (value == true)
                {
                    _imStatus = "away";
                    OnPropertyChanged(nameof(ImStatusAway));
                    _applicationBase.Settings.SetValue(typeof(SettingOutlookPresenceIMStatus), _imStatus);
                }
            }
        }

        public Setting PrivateText { get => _privateText; }
        public Setting EnableOutlookPresence
        {
            get
            {
                // Every read of this property also calls ActivateCalendarPresenceAsync with the
                // current UIValue, and the task is not awaited. The cast throws unless UIValue
                // holds a bool, and reading the property before Initialize fails because the field
                // is still null.
                _applicationBase.OutlookCalendarPresence.ActivateCalendarPresenceAsync((bool)_enableOutlookPresence.UIValue);
                return _enableOutlookPresence;
            }
        }
        public Setting ShowDetails { get => _showDetails; }
        public Setting ShowDateTime { get => _showDateTime; }
        public Setting ShowEndTime { get => _showEndTime; }

        public Setting ShowPrivate { get => _showPrivate; }
        public Setting ShowFree { get => _showFree; }




        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
