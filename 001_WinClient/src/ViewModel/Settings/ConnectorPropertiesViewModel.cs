/*
 * Holds the single event connector that a properties view shows, and raises a change notification
 * for Connector whenever it is assigned, so a bound view reads it again. The constructor only
 * stores the application object and the settings view model.
 */
using System.ComponentModel;
using System.Reflection;
using QUAROZO.Domain.Models.Plugins;
using QUAROZO.Domain.Services.Logging;
using WinClient.Model;

namespace WinClient.ViewModel.Settings;

public class ConnectorPropertiesViewModel : INotifyPropertyChanged
{
    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private ApplicationBase _applicationBase;
    public SettingsViewModel _baseViewModel;
    private EventConnector _connector;

    public ConnectorPropertiesViewModel(ApplicationBase applicationBase, SettingsViewModel baseViewModel)
    {
        _applicationBase = applicationBase;
        _baseViewModel = baseViewModel;
    }

    public void SetConnector(EventConnector connector)
    {
        // Goes through the property setter rather than the field, so that listeners receive the
        // Connector change notification.
        Connector = connector;
    }

    public EventConnector Connector
    {
        get => _connector;
        set
        {
            _connector = value;
            OnPropertyChanged("Connector");
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
