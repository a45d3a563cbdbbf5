/*
 * Exposes the call center options of the settings dialog to data binding. The constructor only
 * stores the shared application object and the parent settings view model. Initialize must run
 * afterwards to look up each Setting by its type; until then every property returns null or zero.
 * Most options are handed to the view as Setting objects to bind to directly. The rework time is
 * also mirrored in a plain int, which is written back to the settings store on every change.
 */
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using System.ComponentModel;
using System.Reflection;

namespace WinClient.ViewModel.Settings;

public class CallCenterSettingsViewModel : INotifyPropertyChanged
{
    private ApplicationBaseX? _applicationBase;
    public SettingsViewModel? _baseViewModel;

    private Setting? _autoReworkTimeSetting;
    private int _autoReworkTime;

    private Setting? _enableAutoRework;

    private Setting? _logoutQueuesOnQuit;

    private Setting? _loginQueuesOnStart;

    private Setting? _logoutQueuesOnScreenlock;

    private Setting? _loginQueuesOnScreenunlock;


    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public CallCenterSettingsViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
    {
        _applicationBase = applicationBase;
        _baseViewModel = baseViewModel;
    }

    public void Initialize()
    {
        _logoutQueuesOnQuit = _applicationBase.Settings.GetSetting(typeof(SettingCallCenterLogoutQueuesOnQuit));
        _loginQueuesOnStart = _applicationBase.Settings.GetSetting(typeof(SettingCallCenterLoginQueuesOnStart));
        
        _logoutQueuesOnScreenlock = _applicationBase.Settings.GetSetting(typeof(SettingCallCenterlogoutQueuesOnScreenlock));
        _loginQueuesOnScreenunlock = _applicationBase.Settings.GetSetting(typeof(SettingCallCenterloginQueuesOnScreenunlock));

        _enableAutoRework = _applicationBase.Settings.GetSetting(typeof(SettingCallCenterAutoRework));

        // A null result from GetIntValue becomes 0, so the bound field always holds a number. The
        // Setting object for the same key is kept next to it for controls that bind to the Setting
        // itself.
        _autoReworkTime = _applicationBase.Settings.GetIntValue(typeof(SettingCallCenterAutoReworkTime)) ?? 0;
        _autoReworkTimeSetting = _applicationBase.Settings.GetSetting(typeof(SettingCallCenterAutoReworkTime));
    }
    public Setting? AutoReworkTimeSetting
    {
        get { return _autoReworkTimeSetting; }
    }

    public int AutoReworkTime
    {
        get { return _autoReworkTime; }
        // Raises the change before persisting. There is no comparison with the old value, so
        // assigning the same number again still raises the event and calls SetValue again.
        set { _autoReworkTime = value; OnPropertyChanged("AutoReworkTime"); _applicationBase.Settings.SetValue(typeof(SettingCallCenterAutoReworkTime), value); }
    }

    public Setting? EnableAutoRework
    {
        get { return _enableAutoRework; }
    }

    public Setting? LogoutQueuesOnQuit
    {
        get { return _logoutQueuesOnQuit; }
    }

    public Setting? LoginQueuesOnStart
    {
        get { return _loginQueuesOnStart; }
    }

    public Setting? LogoutQueuesOnScreenlock
    {
        get { return _logoutQueuesOnScreenlock; }
    }

    public Setting? LoginQueuesOnScreenunlock
    {
        get { return _loginQueuesOnScreenunlock; }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// Public, so other code can request a refresh for any property name; the name is passed on
    /// unchecked.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
