/*
 * Code-behind for the page listing configured event connectors. Each handler reads the connector
 * from the clicked control's Tag. It then hands that connector to the Connectors view model, or
 * changes it and saves it directly through ApplicationBaseX. Navigation works by setting
 * AktuelleAnsicht on the shared SettingsViewModel. The add button goes to ConnectorSelection, and
 * the settings button goes to ConnectorProperties once SetConnector has given that view model the
 * connector to edit.
 */
using System.Windows;
using System.Runtime.Versioning;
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
    public partial class ConnectorsSettingsPage : ResourceDictionary
    {
        private ConnectorsSettingsViewModel _viewModel;
        private QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBase;

        public ConnectorsSettingsPage()
        {
            _applicationBase = QUAROZO.Domain.Models.Others.ApplicationBaseX.Instance();
            InitializeComponent();
        }

        #region UI-Events
        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // The other handlers rely on this field, so they work only after the grid has loaded.
            _viewModel = ((sender as Grid).DataContext as SettingsViewModel).Connectors;
        }

        private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnRemoveConnector_Click(object sender, RoutedEventArgs e)
        {
            var source = ((sender as Button).Tag as WinClient.UIModel.EventConnectorUI);
            _viewModel.RemoveConnector(source);
        }

        private void btnAddConnector_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // No connector is passed; ConnectorSelectionPage calls Initialize on its own view
            // model when it loads.
            _viewModel._baseViewModel.AktuelleAnsicht = WinClient.Tools.SettingTypes.SettingPageType.ConnectorSelection;
        }

        private void btnSettingsConnectors_Click(object sender, RoutedEventArgs e)
        {
            var ec = (sender as Button).Tag as EventConnector;

            // This must come before the view switch, because ConnectorPropertiesPage reads the
            // connector from this view model when it loads.
            _viewModel._baseViewModel.ConnectorProperties.SetConnector(ec);
            _viewModel._baseViewModel.AktuelleAnsicht = WinClient.Tools.SettingTypes.SettingPageType.ConnectorProperties;

            // Marking the click handled stops it from bubbling further to the controls that
            // contain the button.
            e.Handled = true;
        }

        private void btnActivateConnector_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var source_item = ((sender as TextBlock).Tag as EventConnector);

            // Active is set before Save so the stored connector matches the toggle; Handled keeps
            // the mouse-down from reaching parent elements.
            source_item.Active = true;
            e.Handled = true;
            source_item.Save(_applicationBase);
        }

        private void btnDeactivateConnector_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var source_item = ((sender as TextBlock).Tag as EventConnector);

            // Mirrors the activate handler with Active set to false, in the same order of steps.
            source_item.Active = false;
            e.Handled = true;
            source_item.Save(_applicationBase);
        }
        #endregion
    }
}
