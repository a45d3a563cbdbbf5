/*
 * Builds a bindable list of the event-connector plugins that the plugin manager has loaded, for a
 * view to choose from. Connectors stays null until Initialize runs. Initialize copies each
 * matching plugin's id, name and description into a new UI item and then announces the new list.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Windows.Forms;
using PluginBase;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Plugins;
using QUAROZO.Domain.Services.Logging;
using WinClient.Model;
using WinClient.UIModel;

namespace WinClient.ViewModel.Settings;

public class ConnectorSelectionViewModel : INotifyPropertyChanged
{
    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBase;
    public SettingsViewModel _baseViewModel;
    private ObservableCollection<EventConnectorUI> _connectors;

    public ObservableCollection<EventConnectorUI> Connectors
    {
        get => _connectors;
        set
        {
            _connectors = value;
            OnPropertyChanged("Connectors");
        }
    }

    public ConnectorSelectionViewModel(QUAROZO.Domain.Models.Others.ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
    {
        _applicationBase = applicationBase;
        _baseViewModel = baseViewModel;
    }

    public void Initialize()
    {
        var connectors = _applicationBase.PluginManager.Plugins.Values.ToList();
        // Assigns the field, not the property, so the setter's notification is not raised here.
        // The single notification after the loop covers the replaced collection, and each call
        // starts from an empty list, so entries are not duplicated.
        _connectors = new ObservableCollection<EventConnectorUI>();
        foreach (var con in connectors)
            if (con.Type == PluginBase.Plugin.PluginType.EventConnector)
                _connectors.Add(new EventConnectorUI
                {
                    PluginId = con.PluginId,
                    Name = con.Name,
                    Description = con.Description
                });

        OnPropertyChanged("Connectors");
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
