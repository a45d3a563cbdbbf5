/*
 * Code-behind for the TAPI settings page template. Loaded takes the TAPI view model from
 * SettingsViewModel and initializes it, and Unloaded disposes it. The back button returns to the
 * telephony page.
 */
using System.Windows;
using System.Windows.Controls;
using WinClient.Model;
using WinClient.Model.Events;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;

namespace WinClient.View.Settings
{
    /// <summary>
    /// Logik für TapiSettingsPage.xaml
    /// </summary>
    public partial class TapiSettingsPage : ResourceDictionary
    {
        private static readonly QUAROZO.Domain.Services.Logging.LoggerService log = QUAROZO.Domain.Services.Logging.LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private TapiViewModel _viewModel;
        private ApplicationBase _applicationBase;

        public TapiSettingsPage()
        {
            // When App.Current is null, the null-conditional leaves _applicationBase null instead
            // of throwing.
            _applicationBase = App.Current?.ApplicationBase;
            InitializeComponent();
        }

        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // _viewModel is set only here, and Unloaded and btnBack_Click assume this handler ran
            // first.
            _viewModel = ((SettingsViewModel)(sender as Grid).DataContext).Tapi;
            _viewModel.Initialize();
        }

        private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            _viewModel.Dispose();
        }

        private void btnBack_Click(object sender, AppButtonClickedEventArgs e)
        {
            _viewModel._baseViewModel.AktuelleAnsicht = Tools.SettingTypes.SettingPageType.Telephony;
        }
    }
}
