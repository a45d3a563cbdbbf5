/*
 * Turns keyboard shortcuts into system-wide Win32 hotkeys for the main window and maps each
 * WM_HOTKEY message to a telephony, presence, queue, audio, mute or redirection action. Init
 * builds one HotKey per action from built-in defaults, overlays stored database rows and then
 * non-client-only settings, hooks the main window's message loop and registers every non-empty
 * shortcut. _registeredHotkeys mirrors what the OS currently holds, so RegisterHotKeys can be
 * called again after edits and only touches actions whose shortcut changed. SaveHotKey writes one
 * action to the settings database and pushes it to the REST service, and Exit removes the hook and
 * releases all registrations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.EntityFrameworkCore;
using QUAROZO.Domain.Models.CallCenter;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.CallCenter;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using WinClient.Tools;
using QUAROZO.Utilities;
using HotKey = QUAROZO.Domain.Models.Others.HotKey;
using HotKeysData = QUAROZO.Domain.Models.Database.Settings.HotKey;

namespace WinClient.Model
{
    /// <summary>
    /// Holds two dictionaries keyed by action: _hotKeys with the wanted shortcut per action, and
    /// _registeredHotkeys with what was actually accepted by RegisterHotKey.
    /// </summary>
    public class HotKeys
    {
        /// <summary>
        /// Win32 call that binds modifier flags plus a virtual-key code to the window; the id
        /// passed is the HotKeyActionType value, which comes back in wParam of WM_HOTKEY. It
        /// returns false when the combination is already taken.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern bool RegisterHotKey([In] IntPtr hWnd, [In] int id, [In] uint fsModifiers, [In] uint vk);

        [DllImport("User32.dll")]
        private static extern bool UnregisterHotKey([In] IntPtr hWnd, [In] int id);

        /// <summary>
        /// Returns a short whose low byte is the virtual-key code for the character in the current
        /// keyboard layout and whose high byte holds the shift state needed to type it.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern short VkKeyScan(char ch);

        /// <summary>
        /// One logger for the whole class, named after the declaring type.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// One entry per action; the same HotKey objects are updated in place by LoadHotKeysData
        /// and handed out by GetList, so callers see and edit the live objects.
        /// </summary>
        private Dictionary<HotKeyActionType, HotKey> _hotKeys = new Dictionary<HotKeyActionType, HotKey>();
        private readonly ApplicationBaseX _applicationBase;
        private HwndSource _source;
        /// <summary>
        /// Holds only actions whose RegisterHotKey call succeeded, with the exact shortcut string
        /// registered, so a later comparison tells whether the OS binding is stale.
        /// </summary>
        private readonly Dictionary<HotKeyActionType, string> _registeredHotkeys = new Dictionary<HotKeyActionType, string>();

        /// <summary>
        /// Uses the shared ApplicationBaseX instance rather than the argument and subscribes to its
        /// key-press event; Exit does not remove this subscription.
        /// </summary>
        public HotKeys(ApplicationBase applicationBase)
        {
            _applicationBase = ApplicationBaseX.Instance();
            _applicationBase.EVENTS.KeyPress += OnKeyPress;
        }

        /// <summary>
        /// Order matters: the list must be filled before registering so shortcuts are known, and
        /// the hook must be attached before RegisterHotKeys so WM_HOTKEY messages for the main
        /// window reach HwndHook. The main window must already have a native handle.
        /// </summary>
        public void Init()
        {
            FillHotKeyList();

            var windowInteropHelper = new WindowInteropHelper(Switcher.mainWindow);
            _source = HwndSource.FromHwnd(windowInteropHelper.Handle);
            _source.AddHook(HwndHook);

            RegisterHotKeys(Switcher.mainWindow);
        }

        /// <summary>
        /// Exit hotkeys on shudown
        /// </summary>
        public void Exit()
        {
            // The null check makes a second Exit call do nothing; hotkeys are unregistered only if
            // Init had attached the hook.
            if (_source != null)
            {
                _source.RemoveHook(HwndHook);
                _source = null;
                UnregisterHotKeys(Switcher.mainWindow);
            }
        }

        /// <summary>
		/// Add hotkeys in list
		/// </summary>
		private void FillHotKeyList()
        {
            // Each ContainsKey guard keeps an existing entry, so a repeated Init keeps the same
            // objects and their loaded data instead of throwing on a duplicate key. Only the
            // dial-highlighted-number action has a built-in shortcut, F8; all others start without
            // one until stored data or settings supply it.
            if (!_hotKeys.ContainsKey(HotKeyActionType.HOT_KEY_FUNC_PHONE_OFF))
                _hotKeys.Add(HotKeyActionType.HOT_KEY_FUNC_PHONE_OFF, new HotKey { Id = HotKeyActionType.HOT_KEY_FUNC_PHONE_OFF, Description = Localization.GetString("HotKey_ActionPhoneOff") });

            if (!_hotKeys.ContainsKey(HotKeyActionType.HOT_KEY_FUNC_PHONE_ON))
                _hotKeys.Add(HotKeyActionType.HOT_KEY_FUNC_PHONE_ON, new HotKey { Id = HotKeyActionType.HOT_KEY_FUNC_PHONE_ON, Description = Localization.GetString("HotKey_ActionPhoneOn") });

            if (!_hotKeys.ContainsKey(HotKeyActionType.HOT_KEY_FUNC_DIAL_HIGHLIGHTED_NUMBER))
                _hotKeys.Add(HotKeyActionType.HOT_KEY_FUNC_DIAL_HIGHLIGHTED_NUMBER, new HotKey { Id = HotKeyActionType.HOT_KEY_FUNC_DIAL_HIGHLIGHTED_NUMBER, Description = Localization.GetString("HotKey_ActionDialHighlightedNumber"), Shortcut = "F8" });

            if (!_hotKeys.ContainsKey(HotKeyActionType.HOT_KEY_FUNC_BRING_TO_FRONT))
                _hotKeys.Add(HotKeyActionType.HOT_KEY_FUNC_BRING_TO_FRONT, new HotKey { Id = HotKeyActionType.HOT_KEY_FUNC_BRING_TO_FRONT, Description = Localization.GetString("HotKey_ActionBringToFront") });

            if (!_hotKeys.ContainsKey(HotKeyActionType.HOT_KEY_FUNC_TOGGLE_CTI))
                _hotKeys.Add(HotKeyActionType.HOT_KEY_FUNC_TOGGLE_CTI, new HotKey { Id = HotKeyActionType.HOT_KEY_FUNC_TOGGLE_CTI, Description = Localization.GetString("HotKey_ActionToggleCti") });

            if (!_hotKeys.ContainsKey(HotKeyActionType.HOT_KEY_FUNC_PRESENCE_AVAILABLE))
                _hotKeys.Add(HotKeyActionType.HOT_KEY_FUNC_PRESENCE_AVAILABLE, new HotKey { Id = HotKeyActionType.HOT_KEY_FUNC_PRESENCE_AVAILABLE, Description = Localization.GetString("HotKey_ActionPresenceAvailable") });

            if (!_hotKeys.ContainsKey(HotKeyActionType.HOT_KEY_FUNC_PRESENCE_AWAY))
                _hotKeys.Add(HotKeyActionType.HOT_KEY_FUNC_PRESENCE_AWAY, new HotKey { Id = HotKeyActionType.HOT_KEY_FUNC_PRESENCE_AWAY, Description = Localization.GetString("HotKey_ActionPresenceAway") });

            if (!_hotKeys.ContainsKey(HotKeyActionType.HOT_KEY_FUNC_PRESENCE_DND))
                _hotKeys.Add(HotKeyActionType.HOT_KEY_FUNC_PRESENCE_DND, new HotKey { Id = HotKeyActionType.HOT_KEY_FUNC_PRESENCE_DND, Description = Localization.GetString("HotKey_ActionPresenceDnd") });

            if (!_hotKeys.ContainsKey(HotKeyActionType.HOT_KEY_FUNC_QUEUE_LOGIN))
                _hotKeys.Add(HotKeyActionType.HOT_KEY_FUNC_QUEUE_LOGIN, new HotKey { Id = HotKeyActionType.HOT_KEY_FUNC_QUEUE_LOGIN, Description = Localization.GetString("HotKey_ActionQueueLogin") });

            if (!_hotKeys.ContainsKey(HotKeyActionType.HOT_KEY_FUNC_QUEUE_LOGOUT))
                _hotKeys.Add(HotKeyActionType.HOT_KEY_FUNC_QUEUE_LOGOUT, new HotKey { Id = HotKeyActionType.HOT_KEY_FUNC_QUEUE_LOGOUT, Description = Localization.GetString("HotKey_ActionQueueLogout") });

            if (!_hotKeys.ContainsKey(HotKeyActionType.HOT_KEY_FUNC_MUTE))
                _hotKeys.Add(HotKeyActionType.HOT_KEY_FUNC_MUTE, new HotKey { Id = HotKeyActionType.HOT_KEY_FUNC_MUTE, Description = Localization.GetString("HotKey_ActionMute") });

            if (!_hotKeys.ContainsKey(HotKeyActionType.HOT_KEY_FUNC_REDIRECT_1))
                _hotKeys.Add(HotKeyActionType.HOT_KEY_FUNC_REDIRECT_1, new HotKey { Id = HotKeyActionType.HOT_KEY_FUNC_REDIRECT_1, Description = Localization.GetString("HotKey_Action_1") });

            if (!_hotKeys.ContainsKey(HotKeyActionType.HOT_KEY_FUNC_REDIRECT_2))
                _hotKeys.Add(HotKeyActionType.HOT_KEY_FUNC_REDIRECT_2, new HotKey { Id = HotKeyActionType.HOT_KEY_FUNC_REDIRECT_2, Description = Localization.GetString("HotKey_Action_2") });

            if (!_hotKeys.ContainsKey(HotKeyActionType.HOT_KEY_FUNC_REDIRECT_3))
                _hotKeys.Add(HotKeyActionType.HOT_KEY_FUNC_REDIRECT_3, new HotKey { Id = HotKeyActionType.HOT_KEY_FUNC_REDIRECT_3, Description = Localization.GetString("HotKey_Action_3") });

            if (!_hotKeys.ContainsKey(HotKeyActionType.HOT_KEY_FUNC_SWITCH_AUDIO_PROFILE))
                _hotKeys.Add(HotKeyActionType.HOT_KEY_FUNC_SWITCH_AUDIO_PROFILE, new HotKey { Id = HotKeyActionType.HOT_KEY_FUNC_SWITCH_AUDIO_PROFILE, Description = Localization.GetString("HotKey_ActionSwitchAudioProfile") });

            // Runs after all entries exist because stored rows are applied only to actions already
            // present in _hotKeys.
            LoadHotKeysData();
        }

        /// <summary>
        /// Hotkeys list
        /// </summary>
        public List<HotKey> GetList()
        {
            // Returns a new list, but the HotKey objects in it are the same instances held in
            // _hotKeys.
            return _hotKeys.Values.ToList();
        }

        /// <summary>
        /// Key presses are passed on only when the application is not ignoring them and event data
        /// is present.
        /// </summary>
        private void OnKeyPress(string text, KeyEventArgs e)
        {
            if (!_applicationBase.IgnoreKeyPress && e != null)
                HandleKeyPressAsync(e);
        }

        private void HandleKeyPressAsync(KeyEventArgs e)
        {
            if (e.Key == Key.Back ||
                e.Key == Key.Enter ||
                e.Key == Key.Escape ||
                e.Key == Key.Down)
            {

            }
        }

        /// <summary>
        /// assign hotkeys
        /// </summary>
        public void RegisterHotKeys(Window window)
        {
            // Compares each action's wanted shortcut with the registered one and changes the OS
            // binding only on a difference. Example: registered "Ctrl+F5", now "Ctrl+F6"
            // unregisters the id, drops it from the mirror, then registers Ctrl+F6; an unchanged
            // shortcut is skipped, and a cleared shortcut is only unregistered.
            var windowInteropHelper = new WindowInteropHelper(window);

            foreach (var value in _hotKeys.Values)
            {
                var shortcut = value.Shortcut;
                var id = value.Id;
                // Empty string when nothing is registered, so an action with a null or blank
                // shortcut and no registration enters the block but neither branch acts.
                var oldShortcut = GetRegisteredShortcut(id);

                if (shortcut != oldShortcut)
                {
                    //Unregister old shortcut
                    if (!string.IsNullOrWhiteSpace(oldShortcut))
                    {
                        if (UnregisterHotKey(windowInteropHelper.Handle, (int)id))
                            _registeredHotkeys.Remove(id);
                    }

                    //Register new shortcut
                    if (!string.IsNullOrWhiteSpace(shortcut))
                    {
                        // Splits the shortcut at its last '+'. Example "Ctrl+Shift+F5": modifiers
                        // become 0x0002 | 0x0004 = 0x0006, lastIndex is 10, and Substring(11, 13 -
                        // 10 - 1 = 2) gives "F5". With no '+', lastIndex is -1 and the whole
                        // string is taken as the key name.
                        uint modifiers = GetModifiersFromString(shortcut);
                        int lastIndex = shortcut.LastIndexOf('+');
                        string s = shortcut.Substring(lastIndex + 1, shortcut.Length - lastIndex - 1);
                        uint virtualKeyCode = TranslateVirtualKeyCode(s);

                        // A code of 0 means the key name was not recognised, so nothing is
                        // registered. Only successful registrations are recorded, so a failed one
                        // is attempted again on the next call because its registered shortcut
                        // stays empty.
                        if (virtualKeyCode > 0 && RegisterHotKey(windowInteropHelper.Handle, (int)id, modifiers, virtualKeyCode))
                            _registeredHotkeys.Add(id, shortcut);
                    }
                }
            }
        }

        /// <summary>
        /// Delete all hotkeys
        /// </summary>
        public void UnregisterHotKeys(Window window)
        {
            // Releases every id in the mirror without checking the Win32 result, then clears the
            // mirror so a following RegisterHotKeys registers everything from scratch.
            var windowInteropHelper = new WindowInteropHelper(window);
            foreach (var key in _registeredHotkeys)
                UnregisterHotKey(windowInteropHelper.Handle, (int)key.Key);

            _registeredHotkeys.Clear();
        }

        /// <summary>
        /// Get given hotkey
        /// </summary>
        private string GetRegisteredShortcut(HotKeyActionType id)
        {
            // Looks up the shortcut currently bound for the action, falling back to an empty
            // string when the action has no registration.
            if (_registeredHotkeys.TryGetValue(id, out var hotKey))
                return hotKey;

            return string.Empty;
        }

        /// <summary>
        /// Searches the lowercased shortcut for each modifier name anywhere in the text and ORs the
        /// Win32 flags MOD_CONTROL 0x0002, MOD_SHIFT 0x0004 and MOD_ALT 0x0001. Example:
        /// "Ctrl+Alt+Delete" gives 0x0003; a string with none of the names gives 0.
        /// </summary>
        private uint GetModifiersFromString(string shortcut)
        {
            uint modifiers = 0;
            if (shortcut.ToLower().IndexOf("ctrl") != -1)
                modifiers |= 0x0002;//ctrl
            if (shortcut.ToLower().IndexOf("shift") != -1)
                modifiers |= 0x0004;//shift
            if (shortcut.ToLower().IndexOf("alt") != -1)
                modifiers |= 0x0001;//alt

            return modifiers;
        }

        /// <summary>
        /// Translates the shortcut to a virtual integer keycode
        /// </summary>
        /// <param name="s">Shortcut string representation</param>
        /// <returns>Unsigned integer keycode</returns>
        private uint TranslateVirtualKeyCode(string s)
        {
            // Matches the key part exactly and case-sensitively against known names, with some
            // aliases for the same key: "Oem102" and "OemBackslash" give the same key, as do
            // "OemSemicolon" and "Oem1". A single character falls through to VkKeyScan; any other
            // text returns 0.
            uint retVal = 0;

            if (s == "F1")
                retVal = (uint)GetKeyCode(Key.F1);
            else if (s == "F2")
                retVal = (uint)GetKeyCode(Key.F2);
            else if (s == "F3")
                retVal = (uint)GetKeyCode(Key.F3);
            else if (s == "F4")
                retVal = (uint)GetKeyCode(Key.F4);
            else if (s == "F5")
                retVal = (uint)GetKeyCode(Key.F5);
            else if (s == "F6")
                retVal = (uint)GetKeyCode(Key.F6);
            else if (s == "F7")
                retVal = (uint)GetKeyCode(Key.F7);
            else if (s == "F8")
                retVal = (uint)GetKeyCode(Key.F8);
            else if (s == "F9")
                retVal = (uint)GetKeyCode(Key.F9);
            else if (s == "F10")
                retVal = (uint)GetKeyCode(Key.F10);
            else if (s == "F11")
                retVal = (uint)GetKeyCode(Key.F11);
            else if (s == "F12")
                retVal = (uint)GetKeyCode(Key.F12);
            else if (s == "Enter")
                retVal = (uint)GetKeyCode(Key.Enter);
            else if (s == "Pause")
                retVal = (uint)GetKeyCode(Key.Pause);
            else if (s == "Escape")
                retVal = (uint)GetKeyCode(Key.Escape);
            else if (s == "Space")
                retVal = (uint)GetKeyCode(Key.Space);
            else if (s == "End")
                retVal = (uint)GetKeyCode(Key.End);
            else if (s == "Home")
                retVal = (uint)GetKeyCode(Key.Home);
            else if (s == "Left" || s == "Left Arrow")
                retVal = (uint)GetKeyCode(Key.Left);
            else if (s == "Up" || s == "Up Arrow")
                retVal = (uint)GetKeyCode(Key.Up);
            else if (s == "Right" || s == "Right Arrow")
                retVal = (uint)GetKeyCode(Key.Right);
            else if (s == "Down" || s == "Down Arrow")
                retVal = (uint)GetKeyCode(Key.Down);
            else if (s == "Insert")
                retVal = (uint)GetKeyCode(Key.Insert);
            else if (s == "Delete")
                retVal = (uint)GetKeyCode(Key.Delete);
            else if (s == "Num 1")
                retVal = (uint)GetKeyCode(Key.NumPad1);
            else if (s == "Num 2")
                retVal = (uint)GetKeyCode(Key.NumPad2);
            else if (s == "Num 3")
                retVal = (uint)GetKeyCode(Key.NumPad3);
            else if (s == "Num 4")
                retVal = (uint)GetKeyCode(Key.NumPad4);
            else if (s == "Num 5")
                retVal = (uint)GetKeyCode(Key.NumPad5);
            else if (s == "Num 6")
                retVal = (uint)GetKeyCode(Key.NumPad6);
            else if (s == "Num 7")
                retVal = (uint)GetKeyCode(Key.NumPad7);
            else if (s == "Num 8")
                retVal = (uint)GetKeyCode(Key.NumPad8);
            else if (s == "Num 9")
                retVal = (uint)GetKeyCode(Key.NumPad9);
            else if (s == "Num 0")
                retVal = (uint)GetKeyCode(Key.NumPad0);
            else if (s == "Multiply")
                retVal = (uint)GetKeyCode(Key.Multiply);
            else if (s == "Divide")
                retVal = (uint)GetKeyCode(Key.Divide);
            else if (s == "Add")
                retVal = (uint)GetKeyCode(Key.Add);
            else if (s == "Subtract")
                retVal = (uint)GetKeyCode(Key.Subtract);
            else if (s == "Tab")
                retVal = (uint)GetKeyCode(Key.Tab);
            else if (s == "Back")
                retVal = (uint)GetKeyCode(Key.Back);
            else if (s == "Print")
                retVal = (uint)GetKeyCode(Key.PrintScreen);
            else if (s == "Oem1")
                retVal = (uint)GetKeyCode(Key.Oem1);
            else if (s == "Oem2")
                retVal = (uint)GetKeyCode(Key.Oem2);
            else if (s == "Oem3")
                retVal = (uint)GetKeyCode(Key.Oem3);
            else if (s == "Oem4")
                retVal = (uint)GetKeyCode(Key.Oem4);
            else if (s == "Oem5")
                retVal = (uint)GetKeyCode(Key.Oem5);
            else if (s == "Oem6")
                retVal = (uint)GetKeyCode((Key.Oem6));
            else if (s == "Oem7")
                retVal = (uint)GetKeyCode(Key.Oem7);
            else if (s == "Oem8")
                retVal = (uint)GetKeyCode(Key.Oem8);
            else if (s == "Oem102")
                retVal = (uint)GetKeyCode(Key.OemBackslash);
            else if (s == "OemBackslash")
                retVal = (uint)GetKeyCode(Key.OemBackslash);
            else if (s == "OemBackTab")
                retVal = (uint)GetKeyCode(Key.OemBackTab);
            else if (s == "OemClear")
                retVal = (uint)GetKeyCode(Key.OemClear);
            else if (s == "OemAttn")
                retVal = (uint)GetKeyCode(Key.OemAttn);
            else if (s == "OemAuto")
                retVal = (uint)GetKeyCode(Key.OemAuto);
            else if (s == "OemCopy")
                retVal = (uint)GetKeyCode(Key.OemCopy);
            else if (s == "OemEnlw")
                retVal = (uint)GetKeyCode(Key.OemEnlw);
            else if (s == "OemFinish")
                retVal = (uint)GetKeyCode(Key.OemFinish);
            else if (s == "OemCloseBrackets")
                retVal = (uint)GetKeyCode((Key.Oem6));
            else if (s == "OemComma")
                retVal = (uint)GetKeyCode(Key.OemComma);
            else if (s == "OemMinus")
                retVal = (uint)GetKeyCode(Key.OemMinus);
            else if (s == "OemOpenBrackets")
                retVal = (uint)GetKeyCode(Key.Oem4);
            else if (s == "OemPeriod")
                retVal = (uint)GetKeyCode(Key.OemPeriod);
            else if (s == "OemPipe")
                retVal = (uint)GetKeyCode(Key.Oem5);
            else if (s == "OemPlus")
                retVal = (uint)GetKeyCode(Key.OemPlus);
            else if (s == "OemQuestion")
                retVal = (uint)GetKeyCode(Key.Oem2);
            else if (s == "OemQuotes")
                retVal = (uint)GetKeyCode(Key.Oem7);
            else if (s == "OemSemicolon")
                retVal = (uint)GetKeyCode(Key.Oem1);
            else if (s == "OemTilde")
                retVal = (uint)GetKeyCode(Key.Oem3);
            else if (s == "Scroll")
                retVal = (uint)GetKeyCode((Key.Scroll));
            else if (s.Length == 1)
            {
                // VkKeyScan's result is overlaid on the bytes of KeyCodeHelper so the low byte,
                // the virtual-key code, can be read alone; the shift-state byte is discarded, so
                // "A" registers the A key without requiring Shift.
                KeyCodeHelper virtualKeyCode = new KeyCodeHelper();
                virtualKeyCode.Value = VkKeyScan(Convert.ToChar(s));
                retVal = Convert.ToUInt32(virtualKeyCode.Low);
            }
            return retVal;
        }

        /// <summary>
        /// Translate the shortcut to a WPF key
        /// </summary>
        private uint GetKeyCode(Key wpfKey)
        {
            // KeyInterop.VirtualKeyFromKey converts the WPF Key enum into the Win32 virtual-key
            // code that RegisterHotKey expects.
            int virtualKey = KeyInterop.VirtualKeyFromKey(wpfKey);
            return (uint)virtualKey;
        }

        /// <summary>
        /// Window-procedure hook on the main window. It reacts only to WM_HOTKEY (0x0312), whose
        /// wParam is the id given at registration, and setting handled stops further processing of
        /// that message.
        /// </summary>
        private IntPtr HwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 0x0312) //0x0312 -> WM_HOTKEY
            {
                if (HandleHotKey(wParam.ToInt32()))
                    handled = true;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// handle hotkeys
        /// </summary>
        private bool HandleHotKey(int id)
        {
            // While the settings page is the current page, presses are logged but no action runs,
            // so a combination can be typed into the settings without firing it. HandleHotKey
            // returns true in every case, so HwndHook marks each WM_HOTKEY as handled, including
            // ignored ones.
            log.Info($"Hotkey pressed: {(HotKeyActionType)id}");
            //Do not handle hotkey if settings page is open, so that hotkeys can be set in settings.
            if (Switcher.mainWindow.CurrentPageType != System.Type.GetType("WinClient.View.SettingsPage"))
            {
                switch ((HotKeyActionType)id)
                {
                    case HotKeyActionType.HOT_KEY_FUNC_PHONE_OFF:
                        OnHotKeyPhoneOff();
                        break;
                    case HotKeyActionType.HOT_KEY_FUNC_PHONE_ON:
                        OnHotKeyPhoneOn();
                        break;
                    case HotKeyActionType.HOT_KEY_FUNC_DIAL_HIGHLIGHTED_NUMBER:
                        OnHotKeyDialHighlightedNumber();
                        break;
                    case HotKeyActionType.HOT_KEY_FUNC_SWITCH_AUDIO_PROFILE:
                        OnHotKeySwitchAudioProfile();
                        break;
                    case HotKeyActionType.HOT_KEY_FUNC_BRING_TO_FRONT:
                        Utilities.BringToFront(Switcher.mainWindow);
                        break;
                    case HotKeyActionType.HOT_KEY_FUNC_TOGGLE_CTI:
                        // Flips the CTI flag on the application object; any reaction to the change
                        // happens elsewhere through that property.
                        _applicationBase.IsCtiActive = !_applicationBase.IsCtiActive;
                        break;
                    case HotKeyActionType.HOT_KEY_FUNC_PRESENCE_AVAILABLE:
                        // The presence calls return tasks that are not awaited, so the message
                        // hook returns at once while the state change proceeds in the background.
                        PEPStatusHandler.Instance().SetPEPStateAsync(PresenceDefines.PEP_STATE_AVAILABLE, string.Empty, PresenceStateSourceType.Manually);
                        break;
                    case HotKeyActionType.HOT_KEY_FUNC_PRESENCE_AWAY:
                        PEPStatusHandler.Instance().SetPEPStateAsync(PresenceDefines.PEP_STATE_AWAY, string.Empty, PresenceStateSourceType.Manually);
                        break;
                    case HotKeyActionType.HOT_KEY_FUNC_PRESENCE_DND:
                        PEPStatusHandler.Instance().SetPEPStateAsync(PresenceDefines.PEP_STATE_DND, string.Empty, PresenceStateSourceType.Manually);
                        break;
                    case HotKeyActionType.HOT_KEY_FUNC_QUEUE_LOGIN:
                        CallCenter.SetQueueStatusAsync(0, CallCenterAgentStatusType.Active, _applicationBase.ApplicationShutdowncancellationToken);
                        break;
                    case HotKeyActionType.HOT_KEY_FUNC_QUEUE_LOGOUT:
                        CallCenter.SetQueueStatusAsync(0, CallCenterAgentStatusType.Offline, _applicationBase.ApplicationShutdowncancellationToken);
                        break;
                    case HotKeyActionType.HOT_KEY_FUNC_MUTE:
                        // Stores the mute state reported back by the audio service after the
                        // toggle, keeping the application flag aligned with the device.
                        _applicationBase.IsMicroMuted = _applicationBase.AudioDeviceService.ToggleMicrophoneMute();
                        break;
                    case HotKeyActionType.HOT_KEY_FUNC_REDIRECT_1:
                    case HotKeyActionType.HOT_KEY_FUNC_REDIRECT_2:
                    case HotKeyActionType.HOT_KEY_FUNC_REDIRECT_3:
                        // Redirect hotkeys carry the target profile id in ExtraData; it is
                        // converted with Convert.ToInt64 and matched against the loaded profiles.
                        // A missing match does nothing, and a found profile is activated together
                        // with its current active state.
                        if (_hotKeys.TryGetValue((HotKeyActionType)id, out HotKey hotKey))
                        {
                            var redirectionProfiles = RedirectionHelper.GetRedirectionProfiles();
                            var redirectionProfile = redirectionProfiles?.FirstOrDefault(s => s.Id == Convert.ToInt64(hotKey.ExtraData));

                            if (redirectionProfile is not null)
                            {
                                using var pRedirectionProfile = new PersistentRedirectionProfile(redirectionProfile);
                                _applicationBase.RedirectionHelper.ActivateRedirectionProfile(redirectionProfile.Id, redirectionProfile.IsRedirectionActive());
                            }

                            // release all data
                            if (redirectionProfiles is not null)
                            {
                                // Every loaded profile is disposed after the lookup, whether or
                                // not one matched.
                                foreach (var rpDoneWithit in redirectionProfiles)
                                    rpDoneWithit.Dispose();
                            }
                        }
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Append an new HotKey object
        /// </summary>
        public void AppendHotkey(HotKey hotKey)
        {
            // Delegates to SaveHotKey and discards its success flag.
            SaveHotKey(hotKey);
        }

        /// <summary>
        /// Save Hotkey
        /// </summary>
        public bool SaveHotKey(HotKey hotKey)
        {
            // A blank shortcut deletes the action's row at once through ExecuteDelete, which runs
            // directly against the database without the change tracker. Otherwise the existing row
            // is updated or a new one added, and SaveChanges commits that.
            using (var db = new SettingsContext())
            {
                try
                {
                    if (String.IsNullOrWhiteSpace(hotKey.Shortcut))
                        db.HotKeys.Where(s => s.ActionId == (long)hotKey.Id).ExecuteDelete();
                    else
                    {
                        var dbHotkey = db.HotKeys.Where(s => s.ActionId == (int)hotKey.Id).FirstOrDefault();
                        if (dbHotkey is not null)
                        {
                            dbHotkey.Shortcut = hotKey.Shortcut;
                            dbHotkey.ExtraData = hotKey.ExtraData;
                        }
                        else
                        {
                            dbHotkey = new HotKeysData()
                            {
                                ActionId = (long)hotKey.Id,
                                Shortcut = hotKey.Shortcut,
                                ExtraData = hotKey.ExtraData,
                            };
                            db.HotKeys.Add(dbHotkey);
                        }
                    }
                    db.SaveChanges();
                }
                catch (Exception ex)
                {
                    // On a database error the method returns false and the REST push below is
                    // skipped.
                    log.Error("Unable saving HotKey", ex);
                    return false;
                }
            }

            var hotKeys = new List<HotKey> { hotKey };
            // Sends only the saved hotkey to the provisioning service; the returned task is not
            // awaited, so its outcome does not affect the result.
            var r = RESTWebservice.Instance().SetProvisionedSettingsAsync(null, hotKeys, ApplicationBaseX.Instance().ApplicationShutdowncancellationToken);
            if (r is null)
            {
                _ = Task.CompletedTask;
            }

            // True means the database write succeeded; registration with the OS is not changed
            // here and needs a separate RegisterHotKeys call.
            return true;
        }

        /// <summary>
        /// Load stored Hotkeys Data and fill hotkey object
        /// </summary>
        private void LoadHotKeysData()
        {
            // Copies stored shortcut and ExtraData onto matching actions; rows whose ActionId is
            // not in _hotKeys are ignored. A database error is logged and the settings overlay
            // below still runs.
            using (var db = new SettingsContext())
            {
                try
                {
                    var hotKeysData = db.HotKeys;

                    if (hotKeysData != null)
                    {
                        foreach (var data in hotKeysData)
                        {
                            if (_hotKeys.TryGetValue((HotKeyActionType)data.ActionId, out HotKey value))
                            {
                                value.Shortcut = data.Shortcut;
                                value.ExtraData = data.ExtraData;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error loading hotkeys", ex);
                }
            }

            // then overwrite it with values from the settings
            foreach (KeyValuePair<HotKeyActionType, HotKey> hotKey in _hotKeys)
            {
                // A settings entry replaces the shortcut and flags only when it is not
                // client-only, so for those actions the settings value wins over the local
                // database. ExtraData is not taken from the settings.
                var sHotKey = ApplicationBaseX.Instance().Settings.GetHotkey(hotKey.Key);
                if (sHotKey is not null && sHotKey.IsClientOnly == false)
                {
                    hotKey.Value.Shortcut = sHotKey.Shortcut;
                    hotKey.Value.IsClientOnly = sHotKey.IsClientOnly;
                    hotKey.Value.IsReadOnly = sHotKey.IsReadOnly;
                }
            }
        }

        /// <summary>
        /// Execute PhoneOff
        /// </summary>
        private void OnHotKeyPhoneOff()
        {
            // Runs the phone call on a thread-pool thread so the UI thread handling WM_HOTKEY is
            // not blocked.
            Task.Run(() =>
            {
                _applicationBase.Telephony.PhoneOff();
            });
        }

        /// <summary>
        /// Execute Phone on  
        /// </summary>
        private void OnHotKeyPhoneOn()
        {
            Task.Run(() =>
            {
                _applicationBase.Telephony.PhoneOn();
            });
        }

        /// <summary>
        /// Copy clipboard to phonebox and get Outlook contacts
        /// </summary>
        private void OnHotKeyDialHighlightedNumber()
        {
            // Sends Ctrl+C to the foreground application, waits 500 ms for the clipboard to fill,
            // reads it, then empties the clipboard if it can be opened. The sleep runs on the
            // thread handling the hotkey message, so the UI pauses for that time.
            try
            {
                KeyboardUtils.SendCtrlC();
                System.Threading.Thread.Sleep(500);
                var clipboardString = Utils.GetClipboardText();

                if (Utils.OpenClipboard(0))
                {
                    log.Debug("Empty clipboard");
                    Utils.EmptyClipboard();
                    Utils.CloseClipboard();
                }

                // Only a non-blank result after sanitising raises the MakeCall event; otherwise a
                // warning is logged and no call is placed.
                clipboardString = Utils.SanitisePhonenumber(clipboardString);

                if (!String.IsNullOrWhiteSpace(clipboardString))
                    _applicationBase.EVENTS.RaiseMakeCall(new AppEvents.MakeCallEventArgs(clipboardString, string.Empty, null));
                else
                    log.Warn("Highlighted number is empty. Possibly error while reading clipboard data");
            }
            catch (Exception ex)
            {
                log.Error("Error dialling highlighted number", ex);
            }
        }

        /// <summary>
        /// Switches the audio profile directly on the calling thread, unlike the phone actions.
        /// </summary>
        private void OnHotKeySwitchAudioProfile()
        {
            _applicationBase.AudioDeviceService.SwitchAudioProfile();
        }

        /// <summary>
        /// Overlays one short with two bytes at offsets 0 and 1. On little-endian Windows, Low is
        /// the low-order byte of Value and High the high-order byte.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct KeyCodeHelper
        {
            [FieldOffset(0)]
            public short Value;
            [FieldOffset(0)]
            public byte Low;
            [FieldOffset(1)]
            public byte High;
        }
    }
}
