/*
 * Code-behind for the info settings page. When the grid loads, it takes the info view model and
 * clears the click sequence that reveals developer options. Clicks on the version label and
 * version number append letters; when the sequence equals the stored code the options become
 * visible, until unloading collapses them. Buttons delete crypto contexts through the XMPP
 * interface, send logfiles to the support address from the settings, or open the local app data
 * folder. The logfile size box keeps to numeric, non-negative input and restores the saved size
 * when left empty.
 */
using Microsoft.Win32;
using System;
using System.Data;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using QUAROZO.Utilities;
using LoggerService = QUAROZO.Domain.Services.Logging.LoggerService;

namespace WinClient.View.Settings
{
	public partial class InfoPage : ResourceDictionary
	{
		private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private string _hiddenDevModeActivationCode = "LLVVLL";
		private string _hiddenDevModeActivationInput;
		private InfoViewModel _viewModel;
		private Model.ApplicationBase _applicationBaseUI;
		private ApplicationBaseX _applicationBase;

		public InfoPage()
		{
			_applicationBaseUI = App.Current?.ApplicationBase;
			_applicationBase = ApplicationBaseX.Instance();
			InitializeComponent();
		}

		private void versionLabel_MouseDown(object sender, MouseButtonEventArgs e)
		{
			_hiddenDevModeActivationInput += "L";
			CheckForDevModeActivation();
		}

		private void versionNumber_MouseDown(object sender, MouseButtonEventArgs e)
		{
			_hiddenDevModeActivationInput += "V";
			CheckForDevModeActivation();
		}

		private void CheckForDevModeActivation()
		{
			// Only an exact match counts, and the input is cleared only on load. Once a click
			// doesn't match the next letter of the code, no later click can complete it until the
			// page loads again.
			if (_hiddenDevModeActivationInput == _hiddenDevModeActivationCode)
			{
				if (_viewModel != null) _viewModel.DeveloperOptionsVisibility = Visibility.Visible;
			}
		}
		#region --- Wiederholte Events ---

		private void baseGrid_Loaded(object sender, RoutedEventArgs e)
		{
			_hiddenDevModeActivationInput = String.Empty;

			SettingsViewModel settingsViewModel = (SettingsViewModel)((Grid)sender).DataContext;
			_viewModel = settingsViewModel.Info;
		}

		private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
		{
			// Collapsing on unload hides the developer options again the next time the page is
			// shown.
			if (_viewModel != null) _viewModel.DeveloperOptionsVisibility = Visibility.Collapsed;
		}

		#endregion

		// ---------------------------------------------------------------------------
		// Übergreifende Funktionen
		// ---------------------------------------------------------------------------

		private async void btnDeleteAllCryptoContexts_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// If the call returns null instead of a task, a completed task is awaited, so the
			// await doesn't throw.
			await (_applicationBase.XMPPInterface.RemoveCryptoContextAsync() ?? Task.CompletedTask);
		}

		private async void btnSendLogfiles_MouseDown(object sender, MouseButtonEventArgs e)
		{
			_applicationBaseUI.WaitCursor(true, false, Localization.GetString("Common_CollectingLogfiles"), Localization.GetString("Common_WaitSendingLogfiles"));
			// The short delay lets the UI thread draw the wait overlay before the log sending runs
			// on this thread.
			await Task.Delay(100);
			// The subject is the product name plus a localized word, and the body is the product
			// name and version on separate lines.
			Utils.SendLogfiles(_applicationBase.Settings.GetStringValue(typeof(SettingSupportEmailAddress)), _applicationBase.Settings.GetStringValue(typeof(SettingSupportEmailName)), _applicationBase.CONFIG.WhitelabelProductName + " " + Localization.GetString("Common_Logfiles"), _applicationBase.CONFIG.WhitelabelProductName + "\n" + _applicationBase.CONFIG.Version);
			_applicationBaseUI.WaitCursor(false, false, "", "");
		}

		private void btnOpenLogfilesFolder_MouseDown(object sender, MouseButtonEventArgs e)
		{
			VariousUtils.OpenFolder(Constants.AppDataLocalPath);
		}

		private void LogfileSize_LostFocus(object sender, RoutedEventArgs e)
		{
			TextBox box = (TextBox)sender;
			if (String.IsNullOrWhiteSpace(box.Text))
			{
				// An empty box falls back to the stored logfile size, or to the logger default
				// when none is stored.
				_viewModel.LogfileSize = _applicationBase.Settings.GetIntValue(typeof(SettingLogfileSize)) ?? LoggerService.DefaultLogfileSize;
			}
		}

		private void LogfileSize_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if (!VariousUtils.IsNumeric(e.Text)) e.Handled = true;
		}

		private void LogfileSize_TextChanged(object sender, TextChangedEventArgs e)
		{
			var box = (TextBox)sender;
			try
			{
				// Only negative values are corrected, to 0; there is no upper bound here, and text
				// that isn't an int is ignored by the catch.
				var i = Convert.ToInt32(box.Text);
				if (i < 0) _viewModel.LogfileSize = 0;
			}
			catch
			{
			}
		}
	}
}
