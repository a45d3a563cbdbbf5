/*
 * Binds the callback options of the settings page: whether a callback goes out by email or by
 * instant message, and the email address, chat address, email subject and text used for it. Two
 * application objects are kept. The WinClient ApplicationBase passed in is used only to read the
 * instant-message feature mode, while all settings are read and written through the shared
 * ApplicationBaseX instance. Initialize must run after construction to load each stored string and
 * its Setting object. After that, every property setter stores the value, notifies the view and
 * persists it with Settings.SetValue.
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
    public class CallbackSettingsViewModel : INotifyPropertyChanged
    {
        private ApplicationBase _applicationBaseUI = null;
        private QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBase = null;

        public SettingsViewModel _baseViewModel = null;

        private Setting _callbackActionSetting;
        private string _callbackAction;
        private Setting _emailAddressSetting;
        private string _emailAddress;
        private Setting _chatAddressSetting;
        private string _chatAddress;
        private Setting _emailSubjectSetting;
        private string _emailSubject;
        private Setting _emailTextSetting;
        private string _emailText;

        public CallbackSettingsViewModel(ApplicationBase applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBaseUI = applicationBase;
            // The domain application base comes from ApplicationBaseX.Instance(), not from the
            // constructor argument, which is kept separately for UI state.
            _applicationBase = QUAROZO.Domain.Models.Others.ApplicationBaseX.Instance();
            _baseViewModel = baseViewModel;
        }

        public void Initialize()
        {
            // Each option is loaded twice: once as a string for the typed properties, with a
            // missing value read as an empty string, and once as a Setting object for direct
            // binding.
            _emailAddress = _applicationBase.Settings.GetStringValue(typeof(SettingCallbackEmailAddress)) ?? string.Empty;
            _emailAddressSetting = _applicationBase.Settings.GetSetting(typeof(SettingCallbackEmailAddress));

            _chatAddress = _applicationBase.Settings.GetStringValue(typeof(SettingCallbackChatAddress)) ?? string.Empty;
            _chatAddressSetting = _applicationBase.Settings.GetSetting(typeof(SettingCallbackChatAddress));

            _emailSubject = _applicationBase.Settings.GetStringValue(typeof(SettingCallbackEmailSubject)) ?? string.Empty;
            _emailSubjectSetting = _applicationBase.Settings.GetSetting(typeof(SettingCallbackEmailSubject));

            _emailText = _applicationBase.Settings.GetStringValue(typeof(SettingCallbackEmailText)) ?? string.Empty;
            _emailTextSetting = _applicationBase.Settings.GetSetting(typeof(SettingCallbackEmailText));

            _callbackAction = _applicationBase.Settings.GetStringValue(typeof(SettingCallbackAction)) ?? string.Empty;
            _callbackActionSetting = _applicationBase.Settings.GetSetting(typeof(SettingCallbackAction));
            
            // This check runs after the stored action has been read, so it overrides it: when the
            // feature mode is below Full, a stored "im" still yields ActionEmail true and
            // ActionChat false. The forced value is written to the Setting object's Value, not
            // through Settings.SetValue as the setters do.
            if (_applicationBaseUI.GlobalViewModel.ImFeatureMode < QUAROZO.Domain.Services.Messaging.ChatHandler.ImFeatureMode.Full)
            {
                _callbackAction = "email";
                _callbackActionSetting.Value = "email";
            }
        }


        public Setting CallbackActionSetting { get => _callbackActionSetting; }
        public bool ActionEmail
        {
            get => _callbackAction == "email"; 
            set
            {
                // Assigning false is ignored, so the action changes only when a choice is
                // selected; both choices share the single _callbackAction field.
                if (value == true)
                {
                    _callbackAction = "email";
                    OnPropertyChanged(nameof(ActionEmail));
                    _applicationBase.Settings.SetValue(typeof(SettingCallbackAction), _callbackAction);
                }
            }
        }
        public bool ActionChat 
        {
            get => _callbackAction == "im";
            set
            {
                if (value == true)
                {
                    _callbackAction = "im";
                    OnPropertyChanged(nameof(ActionChat));
                    _applicationBase.Settings.SetValue(typeof(SettingCallbackAction), _callbackAction);
                }
            }
        }

        public Setting EmailAddressSetting { get => _emailAddressSetting; }
        public string EmailAddress 
        {
            get => _emailAddress;
            set
            {
                // There is no equality or null check, so every assignment notifies and writes
                // again. A null assigned here is stored as it is, unlike the empty-string fallback
                // used at load time.
                _emailAddress = value;
                OnPropertyChanged(nameof(EmailAddress));
                _applicationBase.Settings.SetValue(typeof(SettingCallbackEmailAddress), value);
            }
        }
        
        public Setting ChatAddressSetting { get => _chatAddressSetting; }
        public string ChatAddress
        {
            get => _chatAddress;
            set 
            {
                _chatAddress = value;
                OnPropertyChanged(nameof(ChatAddress));
                _applicationBase.Settings.SetValue(typeof(SettingCallbackChatAddress), value);
            }
        }
        public Setting EmailSubjectSetting { get => _emailSubjectSetting; }
        public string EmailSubject
        {
            get => _emailSubject;
            set
            {
                _emailSubject = value;
                OnPropertyChanged(nameof(EmailSubject));
                _applicationBase.Settings.SetValue(typeof(SettingCallbackEmailSubject), value);
            }
        }
        
        public Setting EmailTextSetting { get => _emailTextSetting; }
        public string EmailText
        {
            get => _emailText;
            set
            {
                _emailText = value;
                OnPropertyChanged(nameof(EmailText));
                _applicationBase.Settings.SetValue(typeof(SettingCallbackEmailText), value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
