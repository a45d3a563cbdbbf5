/*
 * Backs the information and logging page of the settings: it shows version, identity, plugin and
 * third-party license details and lets the user change logging options. InitializeAsync must be
 * awaited before the page reads these values; it loads the stored settings, a registry flag, the
 * plugin list and a license text file. Each writable property updates its field, raises
 * PropertyChanged, stores the value and applies it right away to the logger, the registry or the
 * application base.
 */
using PluginBase;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using QUAROZO.Utilities;
using Microsoft.Win32;

namespace WinClient.ViewModel.Settings
{
    public class InfoViewModel : INotifyPropertyChanged
    {
        private ApplicationBaseX _applicationBase;
        public SettingsViewModel _baseViewModel;

        public event PropertyChangedEventHandler? PropertyChanged;

        private string? _thirdPartyLicenseInfo;
        private Setting? _loglevelSetting = null;
        private LoggerService.LogLevel _currentLoglevel;
        private Setting? _logfileSizeSetting = null;
        private int _logfileSize;
        private bool _logFirstchanceExceptions;
        private Setting? _logLevelBeyondDebugSetting = null;
        private int _logLevelBeyondDebug;
        private Setting? _logChatLib = null;
        private List<PluginInfo>? _plugins = null;
        /// <summary>
        /// Filled by InitializeAsync, which appends five entries on each call without clearing the
        /// list first.
        /// </summary>
        private List<WinClient.Model.Logging.LogLevelInfo> _loglevels = new List<Model.Logging.LogLevelInfo>();
        public List<WinClient.Model.Logging.LogLevelInfo> Loglevels
        { 
            get { return _loglevels; } 
        }

        /// <summary>
        /// Starts hidden; nothing in this class changes it except its own setter.
        /// </summary>
        private System.Windows.Visibility _developerOptionsVisibility = System.Windows.Visibility.Hidden;

        public InfoViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBase = applicationBase;
            _baseViewModel = baseViewModel;
        }

        /// <summary>
        /// Reads all values the page shows; the license file is read last, so an I/O error there
        /// surfaces from the returned task after the settings are already loaded.
        /// </summary>
        public async Task InitializeAsync()
        {
            _logChatLib = _applicationBase.Settings.GetSetting(typeof(SettingLogChatLib));

            _logLevelBeyondDebug = _applicationBase.Settings.GetIntValue(typeof(SettingLogLevelBeyondDebug)) ?? 0;
            // Kept in the current user's registry rather than in the settings store; a missing
            // value counts as "false".
            _logFirstchanceExceptions = Convert.ToBoolean(RegistryUtils.GetRegistryValue(Registry.CurrentUser, Constants.RegistryPathClient, "logFirstchanceExceptions") ?? "false");

            _logfileSizeSetting = _applicationBase.Settings.GetSetting(typeof(SettingLogfileSize));
            // Falls back to the logger's default log file size when none is stored.
            _logfileSize = _applicationBase.Settings.GetIntValue(typeof(SettingLogfileSize)) ?? LoggerService.DefaultLogfileSize;

            _loglevelSetting = _applicationBase.Settings.GetSetting(typeof(SettingLogLevel));
            _logLevelBeyondDebugSetting = _applicationBase.Settings.GetSetting(typeof(SettingLogLevelBeyondDebug));

            _loglevels.Add(new Model.Logging.LogLevelInfo(LoggerService.LogLevel.DEBUG, Localization.GetString("Einstellungen_Loglevel_Debug")));
            _loglevels.Add(new Model.Logging.LogLevelInfo(LoggerService.LogLevel.INFO, Localization.GetString("Einstellungen_Loglevel_Info")));
            _loglevels.Add(new Model.Logging.LogLevelInfo(LoggerService.LogLevel.WARN, Localization.GetString("Einstellungen_Loglevel_Warn")));
            _loglevels.Add(new Model.Logging.LogLevelInfo(LoggerService.LogLevel.ERROR, Localization.GetString("Einstellungen_Loglevel_Error")));
            _loglevels.Add(new Model.Logging.LogLevelInfo(LoggerService.LogLevel.FATAL, Localization.GetString("Einstellungen_Loglevel_Fatal")));

            // Assigned through the property, so the loaded level is also saved back and applied to
            // the logger during initialization.
            CurrentLoglevel = LoggerService.String2Level(_applicationBase.Settings.GetStringValue(typeof(SettingLogLevel)) ?? string.Empty);

            var pluginsDict = _applicationBase.PluginManager.Plugins;
            // Takes a copy of the plugin values at this moment; plugins loaded later do not
            // appear.
            _plugins = pluginsDict.Values.ToList();

            // The license text is expected next to the executable in the application base
            // directory.
            string thirdPartyLicenseText = await File.ReadAllTextAsync(AppDomain.CurrentDomain.BaseDirectory + "\\ThirdPartyLicenseInfo.txt");
            _thirdPartyLicenseInfo = thirdPartyLicenseText;
        }

        public string? ThirdPartyLicenseInfo
        {
            get
            {
                return _thirdPartyLicenseInfo;
            }
        }

        public Setting? LoglevelSetting
        {
            get { return _loglevelSetting; }
        }

        public LoggerService.LogLevel CurrentLoglevel
        {
            get
            {
                return _currentLoglevel;
            }
            set
            {
                _currentLoglevel = value;
                OnPropertyChanged(nameof(CurrentLoglevel));
                // Stored as the logger's string form of the level, the same form String2Level
                // reads back in InitializeAsync.
                _applicationBase.Settings.SetValue(typeof(SettingLogLevel), LoggerService.Level2String(value));
                // The logger is reconfigured at once; this call passes empty strings and -1 along
                // with the level.
                _applicationBase.LoggerService.Configure("", "", -1, value);
            }
        }

        public Setting? LogfileSizeSetting
        {
            get { return _logfileSizeSetting; }
        }

        public int LogfileSize
        {
            get
            {
                return _logfileSize;
            }
            set
            {
                _logfileSize = value;
                OnPropertyChanged(nameof(LogfileSize));
                _applicationBase.Settings.SetValue(typeof(SettingLogfileSize), value);
                // The new size is applied at once; the level passed with it is DISCARD, while
                // CurrentLoglevel passes -1 for the size.
                _applicationBase.LoggerService.Configure("", "", value, LoggerService.LogLevel.DISCARD);
            }
        }

        public Visibility DeveloperOptionsVisibility
        {
            get 
            { 
                return _developerOptionsVisibility; 
            }
            set 
            { 
                _developerOptionsVisibility = value;
                OnPropertyChanged(nameof(DeveloperOptionsVisibility));
            }
        }

        public bool LogFirstchanceExceptions
        {
            get
            {
                return _logFirstchanceExceptions;
            }
            set
            {
                _logFirstchanceExceptions = value;
                OnPropertyChanged(nameof(LogFirstchanceExceptions));
                // Written to the registry as the strings "true" or "false", matching what
                // InitializeAsync reads back.
                RegistryUtils.SetRegistryValue(Constants.RegistryPathClient, "logFirstchanceExceptions", value ? "true" : "false");
            }
        }

        public Setting? LogLevelBeyondDebugSetting
        {
            get { return _logLevelBeyondDebugSetting; }
        }

        public int LogLevelBeyondDebug
        {
            get
            {
                return _logLevelBeyondDebug;
            }
            set
            {
                _logLevelBeyondDebug = value;
                OnPropertyChanged(nameof(LogLevelBeyondDebug));
                _applicationBase.Settings.SetValue(typeof(SettingLogLevelBeyondDebug), value);
                // The application base gets the value directly as well as through the settings
                // store.
                _applicationBase.LogLevelBeyondDebug = value;
            }
        }

        public string? TapiVersion
        {
            get
            {
                return "1.0.46";
            }
        }

        public string? Version
        {
            get
            {
                return _applicationBase.CONFIG.Version;
            }
        }

        public string? Participant
        {
            get
            {
                // Read on each access from the shared application instance rather than the
                // injected one, and never raised through PropertyChanged.
                return ApplicationBaseX.Instance().MyNumber;
            }
        }

        public string? Name
        {
            get
            {
                return ApplicationBaseX.Instance().MyHumanReadableName;
            }
        }

        public string? Server
        {
            get
            {
                return ApplicationBaseX.Instance().MyServer;
            }
        }

        public Setting? LogChatLib
        {
            get { return _logChatLib; }
        }

        public List<PluginInfo>? Plugins
        {
            get
            {
                return _plugins;
            }
        }

        public bool PluginsLoaded
        {
            get
            {
                // False both before InitializeAsync has run and when no plugins are registered.
                return _plugins != null && _plugins.Count > 0;
            }
        }

        public void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
