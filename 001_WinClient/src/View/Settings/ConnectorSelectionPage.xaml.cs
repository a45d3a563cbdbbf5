/*
 * Code-behind for the page that lists connectors which can be added. Each time the grid loads, it
 * binds to the ConnectorSelection view model and calls Initialize on it. Clicking an item runs the
 * added-connector actions, saves the chosen EventConnectorUI, returns to the Connectors page and
 * reloads its sources. The back button returns without changing anything.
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
    public partial class ConnectorSelectionPage : ResourceDictionary
    {
        public ConnectorSelectionViewModel _viewModel;
        private QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBase;
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ConnectorSelectionPage()
        {
            _applicationBase = QUAROZO.Domain.Models.Others.ApplicationBaseX.Instance();
            InitializeComponent();
        }

        #region UI-Events

        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel = ((sender as Grid).DataContext as SettingsViewModel).ConnectorSelection;
            // Runs on every Loaded, so the selection is rebuilt each time the page is shown, not
            // only on the first visit.
            _viewModel.Initialize();
        }

        private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
        {
        
        }

        private void btnBack_Click(object sender, AppButtonClickedEventArgs e)
        {
            _viewModel._baseViewModel.AktuelleAnsicht = WinClient.Tools.SettingTypes.SettingPageType.Connectors;
        }

        private void sourceItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The as cast yields null when the Tag is not an EventConnectorUI; in that case
            // nothing is added, but navigation back still happens.
            var ec = ((System.Windows.Controls.Grid)sender).Tag as WinClient.UIModel.EventConnectorUI;
            if(ec != null)
            {
                // AddedEventConnectorActions runs before Save, and both calls use the same
                // application base.
                EventConnectorManager.AddedEventConnectorActions(_applicationBase, ec);
                ec.Save(_applicationBase);
            }

            _viewModel._baseViewModel.AktuelleAnsicht = WinClient.Tools.SettingTypes.SettingPageType.Connectors;

            // The reload makes the Connectors list pick up the connector that was saved just
            // above.
            _viewModel._baseViewModel.Connectors.ReloadConnectorSources();
        }

        #endregion
    }
}
