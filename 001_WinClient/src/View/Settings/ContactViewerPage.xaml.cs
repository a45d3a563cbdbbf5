/*
 * Code-behind for the contact viewer settings page. When its grid loads, it takes the contact
 * viewer view model from the settings view model and loads the contacts. Until the grid unloads,
 * it reloads them on every contact repository change. The back button returns the settings view to
 * the contacts page.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using WinClient.Model.Events;
using static WinClient.Tools.SettingTypes;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using LoggerService = QUAROZO.Domain.Services.Logging.LoggerService;

namespace WinClient.View.Settings
{
	public partial class ContactViewerPage : ResourceDictionary
	{
		private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public ContactViewerViewModel _viewModel;
		private ApplicationBaseX _applicationBase;

		public ContactViewerPage()
		{
			_applicationBase = ApplicationBaseX.Instance();
			InitializeComponent();
		}

		private void OnContactRepositoryChanged(object sender, EventArgs e)
		{
			// The load task is started and not awaited.
			_viewModel?.LoadContactsAsync();
		}

		private void baseGrid_Loaded(object sender, RoutedEventArgs e)
		{
			// Throws unless the sender is a Grid whose DataContext is a SettingsViewModel.
			SettingsViewModel settingsViewModel = (SettingsViewModel)((System.Windows.Controls.Grid)sender).DataContext;
			_viewModel = settingsViewModel.ContactViewer;

			_viewModel.LoadContactsAsync();

			_applicationBase.EVENTS.ContactRepositoryChanged += new EventHandler(OnContactRepositoryChanged);
		}

		private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
		{
			// Removing with a new delegate works because delegates compare equal by target and
			// method, so this detaches the handler added on load.
			_applicationBase.EVENTS.ContactRepositoryChanged -= new EventHandler(OnContactRepositoryChanged);
		}

		private void btnBack_Click(object sender, AppButtonClickedEventArgs e)
		{
			_viewModel._baseViewModel.AktuelleAnsicht = SettingPageType.Contacts;
		}
	}
}
