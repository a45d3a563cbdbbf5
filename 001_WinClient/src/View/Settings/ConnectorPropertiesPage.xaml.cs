/*
 * Code-behind for a settings page that edits one event connector. On load it takes the
 * ConnectorProperties view model from the grid's SettingsViewModel data context. The connector is
 * saved through the shared ApplicationBaseX instance either by the back button or when the grid
 * unloads. The _alreadySaved flag links those two handlers, so leaving with the back button saves
 * once rather than twice.
 */
using System.Windows;
using System.Runtime.Versioning;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using QUAROZO.Language;
using QUAROZO.Domain;
using QUAROZO.Utilities;
using QUAROZO.Domain.Models.Plugins;
using QUAROZO.Domain.Services.Plugins;

using WinClient.Controls;
using WinClient.ViewModel.Settings;
using QUAROZO.Domain.Services.Logging;
using WinClient.ViewModel;
using WinClient.Model.Events;

namespace WinClient.View.Settings
{
    public partial class ConnectorPropertiesPage : ResourceDictionary
    {
        public ConnectorPropertiesViewModel _viewModel;
        private QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBase;
        /// <summary>
        /// Set by btnBack_Click and cleared on unload, so only the unload that follows a back click
        /// skips its save.
        /// </summary>
        private bool _alreadySaved = false;

        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ConnectorPropertiesPage()
        {
            _applicationBase = QUAROZO.Domain.Models.Others.ApplicationBaseX.Instance();
            InitializeComponent();
        }

        #region UI-Events
        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Expects the grid's DataContext to be a SettingsViewModel; the other handlers use the
            // view model kept here.
            _viewModel = ((sender as Grid).DataContext as SettingsViewModel).ConnectorProperties;
        }

        private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            if (!_alreadySaved)
            {
                _viewModel.Connector.Save(_applicationBase);
            }
            // Reset so that the next visit, if left without the back button, saves on unload
            // again.
            _alreadySaved = false;
        }

        private void btnBack_Click(object sender, AppButtonClickedEventArgs e)
        {
            // Saved and flagged before AktuelleAnsicht changes, so the Unloaded that follows the
            // view change finds _alreadySaved set.
            _viewModel.Connector.Save(_applicationBase);
            _alreadySaved = true;

            _viewModel._baseViewModel.AktuelleAnsicht = WinClient.Tools.SettingTypes.SettingPageType.Connectors;
        }

        private void btnConnectorSettings_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var ec = (EventConnector)((System.Windows.Controls.TextBlock)sender).Tag;
            // The plugin manager receives the connector's PluginId and UniqueId, not the connector
            // object itself.
            _applicationBase.PluginManager.EventPluginManager.OpenSettings(ec.PluginId, ec.UniqueId);
        }

        #endregion
    }
}
