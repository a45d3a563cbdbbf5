/*
 * Turns the auto rework time typed on the call center settings page into an integer on the
 * CallCenter view model of the SettingsViewModel. The grid's Loaded handler keeps a reference to
 * that same view model.
 */
using QUAROZO.Domain.Services.Logging;
using System;
using System.Windows;
using System.Windows.Controls;
using WinClient.Model.Events;
using static WinClient.Tools.SettingTypes;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;

namespace WinClient.View.Settings
{
    /// <summary>
    /// CallCenterSettingsPage.xaml
    /// </summary>
    public partial class CallCenterSettingsPage : ResourceDictionary
    {
        private CallCenterSettingsViewModel _viewModel;

        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public CallCenterSettingsPage()
        {
            InitializeComponent();
        }

        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            SettingsViewModel baseViewModel = (SettingsViewModel)(sender as Grid).DataContext;
            _viewModel = baseViewModel.CallCenter;
        }

        private void textBoxAutoReworkTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            string textValue = (e.Source as TextBox).Text;

            // Empty or whitespace-only text leaves the stored value as it was, so clearing the box
            // does not reset it.
            if (!string.IsNullOrWhiteSpace(textValue))
            {
                SettingsViewModel parentDataContext = (SettingsViewModel)(sender as Control).DataContext;
                // Text that is not a valid Int32 ends up as 0: "12a" throws FormatException and
                // "3000000000" throws OverflowException, and both are caught below.
                try
                {
                    parentDataContext.CallCenter.AutoReworkTime = Convert.ToInt32(textValue);
                    }
                catch (Exception)
                {
                    parentDataContext.CallCenter.AutoReworkTime = 0;
                }
            }

        }
    }
}
