/*
 * Code-behind for the apps-and-devices settings resource dictionary. When its base grid loads, it
 * keeps the grid's AppsAndDevices view model. Its mouse-down handlers then change pages by writing
 * a page type into AktuelleAnsicht on that view model's _baseViewModel. The checkbox and
 * setting-change handlers pass straight on to the calendar presence object on the ApplicationBaseX
 * singleton. The navigation handlers need baseGrid_Loaded to have run first, because until then
 * _viewModel is null.
 */
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinClient.Tools;
using WinClient.ViewModel.Settings;
using WinClient.ViewModel;

namespace WinClient.View.Settings
{
    /// <summary>
    /// Interaction logic for AppsAndDevicesSettingsPage.xaml
    /// </summary>
    public partial class AppsAndDevicesSettingsPage : ResourceDictionary
    {
        private readonly static LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private AppsAndDevicesSettingsViewModel _viewModel;
        private ApplicationBaseX _applicationBase;

        public AppsAndDevicesSettingsPage()
        {
            // This is set before InitializeComponent, so it already exists if a handler runs while
            // the XAML is loading.
            this._applicationBase = ApplicationBaseX.Instance();
            InitializeComponent();
        }
        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // The cast needs a Grid sender whose DataContext is a SettingsViewModel. Any other
            // DataContext type throws InvalidCastException.
            SettingsViewModel viewModel = (SettingsViewModel)((sender as Grid).DataContext);
            this._viewModel = viewModel.AppsAndDevices;
        }

        private void btnOutlookCalendarSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this._viewModel._baseViewModel.AktuelleAnsicht = SettingTypes.SettingPageType.OutlookCalendarSettings;
            // Marking the event handled stops the mouse-down from bubbling up to parent elements.
            e.Handled = true;
        }

        private void btnOutlookAppointmentsPreview_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this._viewModel._baseViewModel.AktuelleAnsicht = SettingTypes.SettingPageType.OutlookAppointmentsPreview;
            e.Handled = true;
        }
        private void btnKuandoBusylightSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this._viewModel._baseViewModel.AktuelleAnsicht = SettingTypes.SettingPageType.KuandoBusylightSettings;
            e.Handled = true;
        }

        private void calendarSettingUpdated(object sender, RoutedEventArgs e)
        {
            this._applicationBase.OutlookCalendarPresence.Update();
        }

        private void enableOutlookPresence_Checked(object sender, RoutedEventArgs e)
        {
            // The returned task is discarded, so the handler returns at once and any failure
            // during activation is not observed here.
            _ = this._applicationBase.OutlookCalendarPresence.ActivateCalendarPresenceAsync(true);
        }

        private void enableOutlookPresence_Unchecked(object sender, RoutedEventArgs e)
        {
            _ = this._applicationBase.OutlookCalendarPresence.ActivateCalendarPresenceAsync(false);
        }
    }
}
