/*
 * Code-behind for the Datev settings page. Once its grid loads, it stores the Datev view model,
 * taken from the settings view model in the grid's DataContext.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;
using QUAROZO.Domain.Services.Logging;
using LoggerService = QUAROZO.Domain.Services.Logging.LoggerService;

namespace WinClient.View.Settings
{
	public partial class DatevSettingsPage : ResourceDictionary
	{
		private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private DatevSettingsViewModel _viewModel;

		public DatevSettingsPage()
		{
			InitializeComponent();
		}

		private void baseGrid_Loaded(object sender, RoutedEventArgs e)
		{
			// The casts throw unless the sender is a Grid whose DataContext is a
			// SettingsViewModel.
			SettingsViewModel settingsViewModel = (SettingsViewModel)((System.Windows.Controls.Grid)sender).DataContext;
			_viewModel = settingsViewModel.Datev;
		}
	}
}
