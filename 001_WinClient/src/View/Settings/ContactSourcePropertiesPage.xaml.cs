/*
 * Code-behind for the page that edits one contact source. It uses the same save-once scheme as the
 * connector properties page. The back button or Unloaded raises a clone update for the
 * ContactSource through ApplicationBaseX EVENTS and then calls Save, and _alreadySaved stops the
 * unload path from repeating this after a back click. Typed text for the custom cyclic value is
 * limited to digits. The settings link opens the phonebook plugin's settings for this source.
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

using WinClient.Controls;
using WinClient.ViewModel.Settings;
using QUAROZO.Domain.Services.Logging;
using WinClient.ViewModel;
using WinClient.Model.Events;
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Plugins;

namespace WinClient.View.Settings
{
    public partial class ContactSourcePropertiesPage : ResourceDictionary
    {
        public ContactSourcePropertiesViewModel _viewModel;
        private QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBase;
        /// <summary>
        /// Set true only by btnBack_Click; cleared on every unload.
        /// </summary>
        private bool _alreadySaved = false;

        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ContactSourcePropertiesPage()
        {
            _applicationBase = QUAROZO.Domain.Models.Others.ApplicationBaseX.Instance();
            InitializeComponent();
        }

        #region UI-Events
        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel = ((sender as Grid).DataContext as SettingsViewModel).ContactSourceProperties;
        }

        private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            if (!_alreadySaved)
            {
                // The clone update is raised before Save, with null as the second argument; the
                // contacts list's activation toggles use the same order.
                _applicationBase.EVENTS.RaiseCloneUpdate(_viewModel.ContactSource, null);
                _viewModel.ContactSource.Save();
            }
            // Reset so that the next visit, if left without the back button, saves on unload
            // again.
            _alreadySaved = false;
        }

        private void btnBack_Click(object sender, AppButtonClickedEventArgs e)
        {
            _applicationBase.EVENTS.RaiseCloneUpdate(_viewModel.ContactSource, null);
            _viewModel.ContactSource.Save();
            // Flagged before AktuelleAnsicht changes, so the Unloaded that follows skips a second
            // update and save.
            _alreadySaved = true;

            _viewModel._baseViewModel.AktuelleAnsicht = WinClient.Tools.SettingTypes.SettingPageType.Contacts;
        }

        private void textBoxCustomCyclicValue_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // The pattern matches any run of non-digit characters. Typed "7" passes through, while
            // "a" or "-" sets Handled and the character is dropped.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void btnConnectorSettings_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var cs = (ContactSource)((System.Windows.Controls.TextBlock)sender).Tag;
            // The phonebook plugin manager is given the source's PluginId and UniqueId.
            _applicationBase.PluginManager.PhonebookPluginManager.OpenSettings(cs.PluginId, cs.UniqueId);
        }
        #endregion
    }
}
