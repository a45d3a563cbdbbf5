/*
 * Code-behind for the Outlook calendar settings page template, which ties the page's lifetime to
 * its view model. Loaded takes the view model from the shared SettingsViewModel and initializes
 * it, and Unloaded disposes it. The back button returns to the apps and devices page.
 */
using System.Windows;
using System.Windows.Controls;
using WinClient.Model.Events;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;

namespace WinClient.View.Settings
{
    /// <summary>
    /// Interaction logic for OutlookCalendarSettingsPage.xaml
    /// </summary>
    public partial class OutlookCalendarSettingsPage : ResourceDictionary
    {
        private static readonly QUAROZO.Domain.Services.Logging.LoggerService log = QUAROZO.Domain.Services.Logging.LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private OutlookCalendarSettingsViewModel _viewModel;

        public OutlookCalendarSettingsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is the only place _viewModel is set, and Unloaded and btnBack_Click both assume
        /// Loaded has already run.
        /// </summary>
        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel = ((SettingsViewModel)(sender as Grid).DataContext).OutlookCalendarSettings;
            _viewModel.Initialize();
        }

        private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            _viewModel.Dispose();
        }

        private void btnBack_Click(object sender, AppButtonClickedEventArgs e)
        {
            _viewModel._baseViewModel.AktuelleAnsicht = Tools.SettingTypes.SettingPageType.AppsAndDevices;
        }
    }
}
