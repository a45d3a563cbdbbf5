/*
 * Code-behind for the hot key settings page, which records new keyboard shortcuts. While the grid
 * is loaded, global hot keys are unregistered from the main window, the IgnoreKeyPress flag is set
 * and application key presses go to OnKeyPress; unloading reverses all three. Clicking an entry
 * selects that hot key. Each key press then builds a text of modifiers and key joined by plus
 * signs, checks it with IsValidShortcut and against other hot keys with IsExistingShortcut, and
 * either stores it on the selected hot key and appends it to the hot key service, or reports which
 * function already uses it.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;
using WinClient.Tools;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using LoggerService = QUAROZO.Domain.Services.Logging.LoggerService;

namespace WinClient.View.Settings
{
	public partial class HotKeysPage : ResourceDictionary
	{
		private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private HotKeysViewModel _viewModel;
		private Model.ApplicationBase _applicationBaseUI;
		private ApplicationBaseX _applicationBase;
		private HotKey _selectedHotKey;

		public HotKeysPage()
		{
			_applicationBaseUI = App.Current?.ApplicationBase;
			_applicationBase = ApplicationBaseX.Instance();
			InitializeComponent();
		}

		private void baseGrid_Loaded(object sender, RoutedEventArgs e)
		{
			SettingsViewModel settingsViewModel = (SettingsViewModel)((Grid)sender).DataContext;
			_viewModel = settingsViewModel.HotKeys;

			_applicationBase.IgnoreKeyPress = true;
			_applicationBase.EVENTS.KeyPress += new AppEvents.KeyPressEventHandler(OnKeyPress);

			// Registered hot keys are removed so the presses recorded here are not handled as hot
			// keys.
			_applicationBaseUI.HotKeys.UnregisterHotKeys(Switcher.mainWindow);

			_viewModel.FillRedirectionProfileList();
		}

		private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
		{
			// Mirrors the load handler: detach, clear the flag, then register the hot keys on the
			// main window again.
			_applicationBase.EVENTS.KeyPress -= new AppEvents.KeyPressEventHandler(OnKeyPress);
			_applicationBase.IgnoreKeyPress = false;
			_applicationBaseUI.HotKeys.RegisterHotKeys(Switcher.mainWindow);
		}

		private void hotKeyEntry_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Switcher.mainWindow.focusCollector.Focus();
		}

		private void hotKeyEntry_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Grid keyGrid = (Grid)sender;
			// The entry's Tag holds its HotKey, which becomes the target of the following key
			// presses; its current shortcut is shown.
			_selectedHotKey = (HotKey)((Grid)sender).Tag;
			_viewModel.CurrentHotKey = _selectedHotKey;
			_viewModel.Shortcut = _selectedHotKey.Shortcut;
		}

		private void OnKeyPress(string text, KeyEventArgs e)
		{
			string key = String.Empty;

			// Nothing is recorded without a selected, writable hot key.
			if (e != null && _selectedHotKey != null && !_selectedHotKey.IsReadOnly)
			{
				// Modifiers are always added in the order Ctrl, Shift, Alt, so the same
				// combination gives the same text however the keys were pressed.
				if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) key = "Ctrl";
				if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
				{
					if (!String.IsNullOrEmpty(key)) key += "+";
					key += "Shift";
				}
				if ((e.KeyboardDevice.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
				{
					if (!String.IsNullOrEmpty(key)) key += "+";
					key += "Alt";
				}

				// With Alt held, the key arrives as Key.System and the actual key is in SystemKey.
				Key pressedKey = e.Key == Key.System ? e.SystemKey : e.Key;

				// A modifier key alone yields no shortcut, so holding Ctrl and Shift waits for the
				// final key instead of recording them.
				if (pressedKey.ToString() != "LeftCtrl" && pressedKey.ToString() != "RightCtrl" &&
					pressedKey.ToString() != "LeftShift" && pressedKey.ToString() != "RightShift" &&
					pressedKey.ToString() != "LeftAlt" && pressedKey.ToString() != "RightAlt" &&
					pressedKey.ToString() != "System")
				{
					if (!String.IsNullOrEmpty(key)) key += "+";
					key += KeyboardUtils.StripKey(pressedKey);

					if (IsValidShortcut(key))
					{
						string function;
						// On a conflict the typed shortcut is still shown, but the hot key is left
						// unchanged and the owning function is named.
						if (!IsExistingShortcut(key, out function))
						{
							_viewModel.AlreadyInUse = false;
							_viewModel.AlreadyInUseFunction = String.Empty;

							_viewModel.Shortcut = key;
							_selectedHotKey.Shortcut = key;
							_applicationBaseUI.HotKeys.AppendHotkey(_selectedHotKey);
						}
						else
						{
							_viewModel.Shortcut = key;
							_viewModel.AlreadyInUse = true;
							_viewModel.AlreadyInUseFunction = function;
						}
					}
					else if (key == "Back" || key == "Delete")
					{
						// Reached when Back or Delete is pressed alone: both are invalid
						// shortcuts, so they clear the selected hot key's shortcut instead.
						_viewModel.AlreadyInUse = false;
						_viewModel.AlreadyInUseFunction = String.Empty;

						_viewModel.Shortcut = String.Empty;
						_selectedHotKey.Shortcut = String.Empty;
						_applicationBaseUI.HotKeys.AppendHotkey(_selectedHotKey);
					}
				}
			}
		}

		private Boolean IsExistingShortcut(string shortcut, out string function)
		{
			function = String.Empty;

			// A match on the selected hot key itself is not a conflict, so re-entering its own
			// shortcut is accepted.
			HotKey hotKey = _viewModel.GetHotKeyForShortcut(shortcut);

			if (hotKey != null)
			{
				if (hotKey.Id != _selectedHotKey.Id)
				{
					function = hotKey.Description;
					return true;
				}
			}

			return false;
		}

		private Boolean IsValidShortcut(string shortcut)
		{
			// Checks run in order and the first match decides. Alt+Print and Ctrl+Print are
			// rejected and Shift+Print is accepted. Any text containing F1 to F12 is accepted,
			// even with modifiers. Otherwise Enter, Return, Escape, Delete or a Windows key
			// anywhere rejects it, and everything else is accepted.
			if (shortcut == "Print" || shortcut == "Back" || shortcut == "Delete")
			{
				return false;
			}
			else if (shortcut == "Ctrl+Shift+Alt" || shortcut == "Ctrl+Alt" || shortcut == "Shift+Alt" || shortcut == "Ctrl+Shift")
			{
				return false;
			}
			else if (shortcut.IndexOf("Print") != -1)
			{
				if (shortcut.IndexOf("Shift") == -1 && shortcut.IndexOf("Ctrl") == -1 && shortcut.IndexOf("Alt") != -1)
				{
					return false;
				}
				else if (shortcut.IndexOf("Shift") == -1 && shortcut.IndexOf("Ctrl") != -1 && shortcut.IndexOf("Alt") == -1)
				{
					return false;
				}

				// Print with Ctrl and Alt but without Shift passes neither check above and falls
				// through to the final return true.
				if (shortcut.IndexOf("Shift") != -1) return true;
			}
			else if (shortcut == "Pause") // Pause ohne weitere Zusätze können wir zulassen...
			{
				return true;
			}
			// Function Keys F1 - F12
			else if (shortcut.IndexOf("F1") != -1 || shortcut.IndexOf("F2") != -1 || shortcut.IndexOf("F3") != -1 || shortcut.IndexOf("F4") != -1 || shortcut.IndexOf("F5") != -1 || shortcut.IndexOf("F6") != -1 ||
					 shortcut.IndexOf("F7") != -1 || shortcut.IndexOf("F8") != -1 || shortcut.IndexOf("F9") != -1 || shortcut.IndexOf("F10") != -1 || shortcut.IndexOf("F11") != -1 || shortcut.IndexOf("F12") != -1)
			{
				return true;
			}
			else if (shortcut.IndexOf("Enter") != -1 || shortcut.IndexOf("Return") != -1 ||
						shortcut.IndexOf("Escape") != -1 || shortcut.IndexOf("Delete") != -1 ||
						shortcut.IndexOf("LWin") != -1 || shortcut.IndexOf("RWin") != -1)
			{
				return false;
			}

			return true;
		}

	}
}
