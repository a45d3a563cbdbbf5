/*
 * Looks up the two auto-commit settings in the application's settings store and exposes them for
 * binding. Initialize must run first, because both properties return null before it does. No
 * change notification is raised when they are filled, so a view should be bound after Initialize
 * runs, or it keeps showing null.
 */
using System.ComponentModel;
using System.Reflection;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;

namespace WinClient.ViewModel.Settings;

public class DatevSettingsViewModel : INotifyPropertyChanged
{
    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private ApplicationBaseX _applicationBase;

    private Setting _autoCommitCalls;
    private Setting _autoCommitCallsOnlyAdressaten;
    public SettingsViewModel _baseViewModel;

    public DatevSettingsViewModel(ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
    {
        _applicationBase = applicationBase;
        _baseViewModel = baseViewModel;
    }

    public void Initialize()
    {
        // Each setting is found by its setting type rather than by a name string.
        _autoCommitCalls = _applicationBase.Settings.GetSetting(typeof(SettingAutoCommitDatev));
        _autoCommitCallsOnlyAdressaten =
            _applicationBase.Settings.GetSetting(typeof(SettingAutoCommitDatevOnlyAdressaten));
    }

    public Setting AutoCommitCalls => _autoCommitCalls;
    public Setting AutoCommitCallsOnlyAdressaten => _autoCommitCallsOnlyAdressaten;

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
