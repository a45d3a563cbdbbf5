/*
 * Drives the general settings page: window behaviour, logo and update options, skin and language
 * choice, speed dial layout, chat feature level, autostart, login and CTI options. The constructor
 * subscribes to the global SettingChanged event at once and forwards each setting name as a
 * property change. Initialize, which must follow, reads every Setting and value, fills the CTI
 * device, skin and language lists, and subscribes to SipConnected. Setters update their field,
 * raise PropertyChanged and persist through the settings store, and several also push the change
 * to other parts of the application.
 */
using Microsoft.Win32;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using QUAROZO.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using WinClient.Model;
using WinClient.Model.Other;
using WinClient.Model.Phone;
using WinClient.Tools;

namespace WinClient.ViewModel.Settings;

public class CommonViewModel : INotifyPropertyChanged
{
    private ApplicationBase? _applicationBaseUI;
    private ApplicationBaseX? _applicationBase;
    public SettingsViewModel? _baseViewModel;
    /// <summary>
    /// The three lists are filled only by Initialize, and each call appends its entries again.
    /// </summary>
    private List<string> _ctiDevices = new();
    private List<string> _skins = new();
    private List<LanguageInfo> _languages = new();

    /// <summary>
    /// Bit field holding both CTI signal flags. CtiSignalRinging and CtiSignalGui are derived from
    /// it in Initialize, and each of their setters sets or clears only its own bits before writing
    /// the whole value back.
    /// </summary>
    private int _ctiSignal;
    private Setting? _speeddialsInOrientationCountSetting;

    private Setting? _speeddialsOrientationSetting;
    private SpeeddialsOrientationType _speeddialsOrientation;

    private Setting? _imFeatureMode;

    private Setting? _autoUpdateSetting;
    private bool _autoUpdate;

    private Setting? _showLogoSetting;
    private bool _showLogo;
    private Setting? _logoSourceSetting;
    private string? _logoSource;
    private Setting? _logoUrlSetting;
    private string? _logoUrl;

    private string? _currentSkin;

    private string? _currentLanguage;

    private Setting? _isForceCtiSetting;
    private bool _isForceCti;
    private Setting? _ctiDeviceSetting;
    private string? _currentCtiDevice;
    private Setting? _ctiSignalSetting;
    private bool _ctiSignalRinging;
    private bool _ctiSignalGui;
    private bool _answerCtiCall;
    private bool _displayCtiInCall;
    private Setting? _isAskForCtiOrAppCallSetting;
    private bool _isAskForCtiOrAppCall;
    private Setting? _disableAlertingWhileCTI;

    private Setting? _appAutoStartSetting;
    private bool _appAutoStart;
    private Setting? _appAutoLoginSetting;
    private bool _appAutoLogin;

    private Setting? _closeMinimizesWindow;
    private Setting? _saveWindowPositionAndSize;
    private Setting? _rememberNotificationWindowPosition;
    private Setting? _alwaysOnTop;

    private Setting? _displayButtonVerlauf;


    public List<string> CtiDevices
    {
        get { return _ctiDevices; }
    }

    public List<string> Skins
    {
        get { return _skins; }
    }

    public List<LanguageInfo> Languages
    {
        get { return _languages; }
    }


    /// <summary>
    /// Needs both the UI-side ApplicationBase, used for the update checker and the global view
    /// model, and the shared ApplicationBaseX instance. Because SettingChanged is subscribed here,
    /// notifications can arrive before Initialize has loaded any field.
    /// </summary>
    public CommonViewModel(ApplicationBase applicationBase, SettingsViewModel baseViewModel)
    {
        _applicationBaseUI = applicationBase;
        _applicationBase = ApplicationBaseX.Instance();
        _baseViewModel = baseViewModel;

        _applicationBase.EVENTS.SettingChanged += OnSettingChanged;
    }

    public void Initialize()
    {
        _closeMinimizesWindow = _applicationBase.Settings.GetSetting(typeof(SettingMinimizeInsteadOfClose));
        _saveWindowPositionAndSize = _applicationBase.Settings.GetSetting(typeof(SettingSaveWindowPositionAndSize));
        _rememberNotificationWindowPosition = _applicationBase.Settings.GetSetting(typeof(SettingRememberPosition));
        _alwaysOnTop = _applicationBase.Settings.GetSetting(typeof(SettingAlwaysOnTop));

        _displayButtonVerlauf = _applicationBase.Settings.GetSetting(typeof(SettingDisplayButtonVerlauf));

        // Basic
        _showLogo = _applicationBase.Settings.GetBoolValue(typeof(SettingShowLogo)) ?? false;
        _autoUpdate = _applicationBase.Settings.GetBoolValue(typeof(SettingAutoUpdate)) ?? false;
        _logoSource = _applicationBase.Settings.GetStringValue(typeof(SettingLogoSource)) ?? string.Empty;
        _logoUrl = _applicationBase.Settings.GetStringValue(typeof(SettingLogoUrl)) ?? string.Empty;
        _showLogoSetting = _applicationBase.Settings.GetSetting(typeof(SettingShowLogo));
        _autoUpdateSetting = _applicationBase.Settings.GetSetting(typeof(SettingAutoUpdate));
        _logoSourceSetting = _applicationBase.Settings.GetSetting(typeof(SettingLogoSource));
        _logoUrlSetting = _applicationBase.Settings.GetSetting(typeof(SettingLogoUrl));

        // Advanced
        _applicationBase.IsCtiActive = _applicationBase.Settings.GetBoolValue(typeof(SettingIsCti)) ?? false;
        _isForceCtiSetting = _applicationBase.Settings.GetSetting(typeof(SettingForceCTI));
        _isForceCti = _applicationBase.Settings.GetBoolValue(typeof(SettingForceCTI)) ?? false;
        _isAskForCtiOrAppCall = _applicationBase.Settings.GetBoolValue(typeof(SettingAskForCtiOrAppCall)) ?? false;
        _isAskForCtiOrAppCallSetting = _applicationBase.Settings.GetSetting(typeof(SettingAskForCtiOrAppCall));
        _disableAlertingWhileCTI = _applicationBase.Settings.GetSetting(typeof(SettingDisableAlertingWhileCTI));
        _answerCtiCall = _applicationBase.Settings.GetBoolValue(typeof(SettingAnswerCtiCall)) ?? false;
        _displayCtiInCall = _applicationBase.Settings.GetBoolValue(typeof(SettingDisplayCtiInCall)) ?? false;
        _appAutoStart = _applicationBase.Settings.GetBoolValue(typeof(SettingAppAutostart)) ?? false;
        _appAutoStartSetting = _applicationBase.Settings.GetSetting(typeof(SettingAppAutostart));
        _appAutoLoginSetting = _applicationBase.Settings.GetSetting(typeof(SettingAutomaticLogin));
        _appAutoLogin = _applicationBase.Settings.GetBoolValue(typeof(SettingAutomaticLogin)) ?? false;

        _imFeatureMode = _applicationBase.Settings.GetSetting(typeof(SettingImFeatureMode));

        // The stored int is cast straight to the enum, so a missing value gives the member whose
        // value is 0.
        _speeddialsOrientation = (SpeeddialsOrientationType)(_applicationBase.Settings.GetIntValue(typeof(SettingSpeeddialsOrientation)) ?? default(int));
        _speeddialsOrientationSetting = _applicationBase.Settings.GetSetting(typeof(SettingSpeeddialsOrientation));
        _speeddialsInOrientationCountSetting = _applicationBase.Settings.GetSetting(typeof(SettingSpeeddialsInOrientationCount));

        _ctiSignal = _applicationBase.Settings.GetIntValue(typeof(SettingCtiSignal)) ?? default(int);
        _ctiSignalSetting = _applicationBase.Settings.GetSetting(typeof(SettingCtiSignal));
        // A flag counts as on only when all of its bits are set in the stored value. A missing
        // setting gives 0, so both flags start off.
        _ctiSignalRinging = (_ctiSignal & QUAROZO.Domain.Services.Settings.Settings.s_CtiSignalRinging) == QUAROZO.Domain.Services.Settings.Settings.s_CtiSignalRinging;
        _ctiSignalGui = (_ctiSignal & QUAROZO.Domain.Services.Settings.Settings.s_CtiSignalGui) == QUAROZO.Domain.Services.Settings.Settings.s_CtiSignalGui;
        // Device names are the user's number plus a letter from a to d; for example, a number 201
        // yields 201a, 201b, 201c and 201d.
        string _myNumber = Utils.GetNumberFromUsername(ApplicationBaseX.Instance()!.MyUsername);
        _ctiDevices.Add(_myNumber + "a");
        _ctiDevices.Add(_myNumber + "b");
        _ctiDevices.Add(_myNumber + "c");
        _ctiDevices.Add(_myNumber + "d");
        // Only the letter is stored, so it is joined back to the number here: a stored c becomes
        // 201c. An empty or whitespace value leaves no device selected.
        string ctiDevice = _applicationBase.Settings.GetStringValue(typeof(SettingCtiDeviceABCD));
        _currentCtiDevice = string.IsNullOrWhiteSpace(ctiDevice) ? string.Empty : _myNumber + ctiDevice;
        _ctiDeviceSetting = _applicationBase.Settings.GetSetting(typeof(SettingCtiDeviceABCD));

        _currentSkin = SkinManager.GetCurrentSkin();
        // Each subfolder of the skins folder under the program directory is one skin, listed by
        // folder name. Directory.GetDirectories throws if that folder does not exist.
        string skinsPath = AppDomain.CurrentDomain.BaseDirectory + "skins\\";
        foreach (string skinDir in Directory.GetDirectories(skinsPath))
        {
            _skins.Add(Path.GetFileName(skinDir));
        }

        _languages.Add(new LanguageInfo("deu", Localization.GetString("Einstellungen_Common_Language_DEU")));
        _languages.Add(new LanguageInfo("enu", Localization.GetString("Einstellungen_Common_Language_ENU")));
        _languages.Add(new LanguageInfo("fra", Localization.GetString("Einstellungen_Common_Language_FRA")));
        // Assigned through the property, not the field, so loading the page also writes the
        // language to the registry and the settings store and sets the localization culture. A
        // missing registry value gives an empty string.
        CurrentLanguage = Convert.ToString(RegistryUtils.GetRegistryValue(Registry.CurrentUser, Constants.RegistryPathClient, "language") ?? string.Empty)!;

        // Subscribed here rather than in the constructor, so IsCtiPossible is refreshed on a SIP
        // connection only after Initialize has run.
        _applicationBase.EVENTS.SipConnected += OnSipConnected;
    }

    /// <summary>
    /// Relays global setting changes as property changes of this view model, so bindings whose path
    /// equals the setting name refresh. A change of IsCtiForced also affects the derived
    /// IsCtiPossible, which never appears in the event itself.
    /// </summary>
    private void OnSettingChanged(string propertyName)
    {
        OnPropertyChanged(propertyName);

        if (propertyName == "IsCtiForced")
        {
            OnPropertyChanged(nameof(IsCtiPossible));
        }
    }

    private void OnSipConnected(object sender, EventArgs e)
    {
        OnPropertyChanged(nameof(IsCtiPossible));
    }

    public Setting? SpeeddialsInOrientationCountSetting
    {
        get { return _speeddialsInOrientationCountSetting; }
    }

    public Setting? SpeeddialsOrientationSetting
    {
        get { return _speeddialsOrientationSetting; }
    }

    public SpeeddialsOrientationType SpeeddialsOrientation
    {
        get { return _speeddialsOrientation; }
        set { _speeddialsOrientation = value; OnPropertyChanged("SpeeddialsOrientation"); _applicationBase!.Settings.SetValue(typeof(SettingSpeeddialsOrientation), (int)value); }
    }

    public Array SpeeddialsOrientations => Enum.GetValues(typeof(SpeeddialsOrientationType));

    public Setting? ImFeatureMode
    {
        get { return _imFeatureMode; }
    }

    public bool ImFeatureModeNone
    {
        // The stored value is read as a nullable int and compared with one enum member. A null
        // value is replaced by a fallback mode before the comparison.
        get { return ((ChatHandler.ImFeatureMode?)(int?)_imFeatureMode!.Value ?? ChatHandler.ImFeatureMode.Full) == ChatHandler.ImFeatureMode.None; }
        // Acts only on a true assignment, radio-button style, since one option is unchecked when
        // another is checked. It writes a fixed UIValue on the Setting and then passes the
        // Setting's Value to SetValue.
        set { if (value) { _imFeatureMode!.UIValue = 0; OnPropertyChanged("ImFeatureModeNone"); _applicationBase!.Settings.SetValue(typeof(SettingImFeatureMode), _imFeatureMode.Value); } }
    }

    public bool ImFeatureModeOnlyStatus
    {
        get { return ((ChatHandler.ImFeatureMode?)(int?)_imFeatureMode!.Value ?? ChatHandler.ImFeatureMode.OnlyStatus) == ChatHandler.ImFeatureMode.OnlyStatus; }
        set { if (value) { _imFeatureMode!.UIValue = 1; OnPropertyChanged("ImFeatureModeOnlyStatus"); _applicationBase!.Settings.SetValue(typeof(SettingImFeatureMode), _imFeatureMode.Value); } }
    }

    public bool ImFeatureModeFull
    {
        get { return ((ChatHandler.ImFeatureMode?)(int?)_imFeatureMode!.Value ?? ChatHandler.ImFeatureMode.Full) == ChatHandler.ImFeatureMode.Full; }
        set { if (value) { _imFeatureMode!.UIValue = 2; OnPropertyChanged("ImFeatureModeFull"); _applicationBase!.Settings.SetValue(typeof(SettingImFeatureMode), _imFeatureMode.Value); } }
    }

    public Setting? AutoUpdateSetting
    {
        get { return _autoUpdateSetting; }
    }

    public bool AutoUpdate
    {
        get { return _autoUpdate; }
        // Besides persisting, hands the new value to the update checker. That call is not awaited,
        // so the setter returns before any check finishes.
        set { _autoUpdate = value; OnPropertyChanged("AutoUpdate"); _applicationBase!.Settings.SetValue(typeof(SettingAutoUpdate), value);_applicationBaseUI!.AutoUpdate.CheckingForUpdatesAsync(value); }
    }

    public Setting? ShowLogoSetting
    {
        get { return _showLogoSetting; }
    }

    public bool ShowLogo
    {
        get { return _showLogo; }
        // Also pushes the flag to the global view model, so the logo display follows at once.
        set { _showLogo = value; OnPropertyChanged("ShowLogo"); _applicationBase!.Settings.SetValue(typeof(SettingShowLogo), value); _applicationBaseUI!.GlobalViewModel.ShowLogo = value; }
    }

    public Setting? LogoSourceSetting
    {
        get { return _logoSourceSetting; }
    }

    public string LogoSource
    {
        get { return _logoSource!; }
        set { _logoSource = value; OnPropertyChanged("LogoSource"); _applicationBase!.Settings.SetValue(typeof(SettingLogoSource), value); }
    }

    public Setting? LogoUrlSetting
    {
        get { return _logoUrlSetting; }
    }

    public string LogoUrl
    {
        get { return _logoUrl!; }
        set { _logoUrl = value; OnPropertyChanged("LogoUrl"); _applicationBase!.Settings.SetValue(typeof(SettingLogoUrl), value); }
    }

    public string CurrentSkin
    {
        get { return _currentSkin!; }
        // The skin is saved twice: once through SkinManager and once as a setting.
        set { _currentSkin = value; OnPropertyChanged("CurrentSkin"); SkinManager.SaveSkin(value); _applicationBase!.Settings.SetValue(typeof(SettingSkin), value); }
    }

    public string CurrentLanguage
    {
        get { return _currentLanguage!; }
        set
        {
            _currentLanguage = value; OnPropertyChanged("CurrentLanguage");
            // The registry copy is what Initialize reads back. The culture change affects only
            // strings looked up after this point.
            RegistryUtils.SetRegistryValue(Constants.RegistryPathClient, "language", _currentLanguage);
            _applicationBase!.Settings.SetValue(typeof(SettingLanguage), value);
            Localization.Culture = Localization.GetCultureFrom3LetterAcronym(_currentLanguage);
        }
    }

    public Setting? IsForceCtiSetting
    {
        get { return _isForceCtiSetting; }
    }

    public bool IsForceCti
    {
        get { return _isForceCti; }
        set
        {
            _isForceCti = value; OnPropertyChanged("IsForceCti");
            // The forced flag reaches the shared state only when RdpUtils reports that the program
            // is not running locally. Otherwise only this view model's field changes, and nothing
            // is persisted here.
            if (RdpUtils.IsRunningLocally() is false)
            {
                // Turning forcing off also switches CTI off, while turning it on leaves
                // IsCtiActive as it was.
                if (value) _applicationBase!.IsCtiForced = true;
                else { _applicationBase!.IsCtiForced = false; _applicationBase.IsCtiActive = false; }
            }
        }
    }

    public Setting? CtiDeviceSetting
    {
        get { return _ctiDeviceSetting; }
    }

    public string CurrentCtiDevice
    {
        get { return _currentCtiDevice!; }
        // Stores only the last character, so for 201c the setting gets c. An empty or null value
        // makes Substring or Length throw, so the value has to be one of the listed devices.
        set { _currentCtiDevice = value; OnPropertyChanged("CurrentCtiDevice"); OnPropertyChanged("IsCtiPossible"); _applicationBase!.Settings.SetValue(typeof(SettingCtiDeviceABCD), value.Substring(value.Length - 1, 1)); }
    }

    /// <summary>
    /// True only when one of the current user's devices is selected and CTI is not forced.
    /// </summary>
    public bool IsCtiPossible => IsMyCTIDevice(_currentCtiDevice) && _applicationBase!.IsCtiForced is false;

    private bool IsMyCTIDevice(string device)
    {
        // Strips the trailing letter and compares the rest with MyNumber, so 201c matches 201.
        // Blank or one-character names never match.
        if (!string.IsNullOrWhiteSpace(device) && device.Length >= 2 && (device.Substring(0, device.Length - 1) == _applicationBase!.MyNumber))
        {
            return true;
        }
        return false;
    }

    public Setting? CtiSignalSetting
    {
        get { return _ctiSignalSetting; }
    }

    public bool CtiSignalRinging
    {
        get { return _ctiSignalRinging; }
        set
        {
            _ctiSignalRinging = value;
            OnPropertyChanged("CtiSignalRinging");
            // Example: with both flags set, turning ringing off clears only the ringing bits and
            // keeps the GUI bits before the whole value is saved.
            _ctiSignal = value ? _ctiSignal | QUAROZO.Domain.Services.Settings.Settings.s_CtiSignalRinging : _ctiSignal & ~QUAROZO.Domain.Services.Settings.Settings.s_CtiSignalRinging;
            _applicationBase!.Settings.SetValue(typeof(SettingCtiSignal), _ctiSignal);
        }
    }

    public bool CtiSignalGui
    {
        get { return _ctiSignalGui; }
        set
        {
            _ctiSignalGui = value;
            OnPropertyChanged("CtiSignalGui");
            _ctiSignal = value ? _ctiSignal | QUAROZO.Domain.Services.Settings.Settings.s_CtiSignalGui : _ctiSignal & ~QUAROZO.Domain.Services.Settings.Settings.s_CtiSignalGui;
            _applicationBase!.Settings.SetValue(typeof(SettingCtiSignal), _ctiSignal);
            // Turning the GUI signal off also clears the two dependent options in the view. Only
            // their fields and notifications change here; their stored settings are not written.
            if (value is false)
            {
                _displayCtiInCall = false;
                _answerCtiCall = false;
                OnPropertyChanged("DisplayCtiInCall");
                OnPropertyChanged("AnswerCtiCall");
            }
        }
    }

    public bool AnswerCtiCall
    {
        get { return _answerCtiCall; }
        set { _answerCtiCall = value; OnPropertyChanged("AnswerCtiCall"); _applicationBase!.Settings.SetValue(typeof(SettingAnswerCtiCall), value); }
    }

    public bool DisplayCtiInCall
    {
        get { return _displayCtiInCall; }
        set { _displayCtiInCall = value; OnPropertyChanged("DisplayCtiInCall"); _applicationBase!.Settings.SetValue(typeof(SettingDisplayCtiInCall), value); }
    }

    public Setting? IsAskForCtiOrAppCallSetting
    {
        get { return _isAskForCtiOrAppCallSetting; }
    }

    public bool IsAskForCtiOrAppCall
    {
        get { return _isAskForCtiOrAppCall; }
        set { _isAskForCtiOrAppCall = value; OnPropertyChanged("IsAskForCtiOrAppCall"); _applicationBase!.Settings.SetValue(typeof(SettingAskForCtiOrAppCall), value); }
    }

    public Setting? DisableAlertingWhileCTI
    {
        get { return _disableAlertingWhileCTI; }
    }

    public Setting? AppAutoStartSetting
    {
        get { return _appAutoStartSetting; }
    }

    public bool AppAutoStart
    {
        get { return _appAutoStart; }
        set
        {
            _appAutoStart = value;
            OnPropertyChanged("AppAutoStart");
            _applicationBase!.Settings.SetValue(typeof(SettingAppAutostart), value);
            // Besides the setting, also calls Utils.SetAutostart with the new value.
            Utils.SetAutostart(value);
        }
    }

    public Setting? AppAutoLoginSetting
    {
        get { return _appAutoLoginSetting; }
    }

    public bool AppAutoLogin
    {
        get { return _appAutoLogin; }
        set { _appAutoLogin = value; OnPropertyChanged("AppAutoLogin"); _applicationBase!.Settings.SetValue(typeof(SettingAutomaticLogin), value); }
    }

    public Setting? CloseMinimizesWindow
    {
        get { return _closeMinimizesWindow; }
    }

    public Setting? SaveWindowPositionAndSize
    {
        get { return _saveWindowPositionAndSize; }
    }

    public Setting? RememberNotificationWindowPosition
    {
        get { return _rememberNotificationWindowPosition; }
    }

    public Setting? AlwaysOnTop
    {
        get { return _alwaysOnTop; }
    }

    public Setting? DisplayButtonVerlauf
    {
        get { return _displayButtonVerlauf; }
    }

    public bool MinimumApiVersionIs_7
    {
        // Lets the view show options that need REST API version 7 or newer. The version is read
        // from the shared REST version on every access.
        get { return (_applicationBase!.RESTVersion.ApiVersion >= 7); }
    }


    public event PropertyChangedEventHandler? PropertyChanged;
    public void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

}
