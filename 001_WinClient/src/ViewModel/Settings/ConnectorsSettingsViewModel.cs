/*
 * Lists the configured event connectors in a WPF collection view and keeps that view in step with
 * reloads and removals. InitializeAsync fills a plain list on a worker thread, then wraps it in
 * the default view on the calling thread and announces both Connectors and ConnectorsLoaded. Later
 * reloads and deletions edit the plain list and then refresh the view by hand, because a List
 * raises no change events of its own.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Data;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Plugins;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Plugins;
using WinClient.UIModel;

namespace WinClient.ViewModel.Settings;

public class ConnectorsSettingsViewModel : INotifyPropertyChanged
{
    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBase;
    public SettingsViewModel _baseViewModel;
    private CollectionView _connectors;
    private List<EventConnectorUI> _connectorsRaw = new();

    public ConnectorsSettingsViewModel(QUAROZO.Domain.Models.Others.ApplicationBaseX applicationBase, SettingsViewModel baseViewModel)
    {
        _applicationBase = applicationBase;
        _baseViewModel = baseViewModel;
    }

    /// <summary>
    /// Loading runs on a worker thread; the collection view is obtained afterwards on the calling
    /// thread, so Connectors stays null until this task finishes.
    /// </summary>
    public async Task InitializeAsync()
    {
        await Task.Run(() =>
        {
            LoadEventConnectors();
        });

        _connectors = (CollectionView)CollectionViewSource.GetDefaultView(_connectorsRaw);
        OnPropertyChanged("Connectors");
        OnPropertyChanged("ConnectorsLoaded");
    }

    public CollectionView Connectors => _connectors;

    private void LoadEventConnectors()
    {
        // A null result from the manager is treated as an empty list. Items are only appended, so
        // a reload must clear the list first.
        foreach (var c in EventConnectorManager.GetEventConnectors() ?? new List<EventConnector>())
            _connectorsRaw.Add(new EventConnectorUI(c));
    }

    public void ReloadConnectorSources()
    {
        // Before InitializeAsync has finished there is no view to refresh, so a reload request is
        // ignored.
        if (_connectors == null) return;
        _connectorsRaw.Clear();

        LoadEventConnectors();

        RefreshConnectorList();
    }

    /// <summary>
    /// False both while the view is still null and when it holds zero connectors.
    /// </summary>
    public bool ConnectorsLoaded => _connectors?.Count > 0;

    public void RemoveConnector(EventConnectorUI connector)
    {
        var deletedState = connector?.Delete();
        // Comparing with true also covers a null connector, whose conditional Delete call yields
        // null. Plugin cleanup and removal from the list happen only when deletion reported
        // success.
        if (deletedState == true)
        {
            _applicationBase.PluginManager.EventPluginManager.Cleanup(connector.PluginId, connector.UniqueId);
            _connectorsRaw.Remove(connector);
            RefreshConnectorList();
        }
    }

    private void RefreshConnectorList()
    {
        _connectors.Refresh();
        OnPropertyChanged("Connectors");
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
