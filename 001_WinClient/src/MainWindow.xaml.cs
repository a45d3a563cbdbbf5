/*
 * Runs the main client window once login has succeeded. The constructor subscribes to
 * application-wide events, and the handlers respond by adding, updating or removing banners
 * through AppInformationManager, flashing the taskbar, refreshing bound properties, or switching
 * pages through Switcher. Keystrokes anywhere in the window are raised as a KeyPress event and
 * come back to OnKeyPress, which sends DTMF tones, edits the dial box or places a call. A close
 * request goes through three steps: OnClosing cancels it and queues DoCloseWindowActionsAsync;
 * that method may hide to tray, warn about calls or ask about presence, and then calls
 * CleanupAsync; finally CloseForced lets OnClosing pass. CleanupAsync either exits or reopens the
 * login window, depending on IsShutdown.
 */
using Hardcodet.Wpf.TaskbarNotification;
using Newtonsoft.Json;
using QUAROZO.Domain.Models.Audio;
using QUAROZO.Domain.Models.CallCenter;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.IPC.Messages;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Phone;
using QUAROZO.Domain.Models.Rest;
using QUAROZO.Domain.Services.AutoUpdate;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using QUAROZO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Timer = System.Threading.Timer;
using WinClient.Business;
using WinClient.Model;
using WinClient.Model.Events;
using WinClient.Tools;
using WinClient.Tools.ClientStartStatus;
using WinClient.UITools;
using WinClient.UserControls;
using WinClient.View;
using WinClient.View.Dialogs;
using WinClient.View.Notifier;
using WinClient.ViewModel;
using Application = System.Windows.Application;
using Window = System.Windows.Window;

namespace WinClient
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Singleton from ApplicationBaseX.Instance(). It supplies the events, settings, telephony,
        /// XMPP and SIP objects that this window reads and subscribes to.
        /// </summary>
        private readonly ApplicationBaseX _applicationBase;
        /// <summary>
        /// UI-side context passed in by the caller. It holds the notifier, the page and view-model
        /// caches, AppInformationManager and the IsShutdown flag, which decides whether cleanup
        /// exits or returns to login.
        /// </summary>
        private readonly Model.ApplicationBase _applicationBaseUI;

        /// <summary>
        /// Set only at the end of Window_Loaded. While it is false, the location and size handlers
        /// return early, so restoring or clamping the window does not write those values back to
        /// settings.
        /// </summary>
        private bool _windowLoaded;
        /// <summary>
        /// Mirrors the last value passed to FlashingTaskbar. Missed-call notifications start
        /// flashing only when it is false, and a mouse press in the window stops flashing only when
        /// it is true.
        /// </summary>
        private bool _isTaskbarFlashing;
        /// <summary>
        /// Created in Window_SourceInitialized. FlashingTaskbar, HandleWindowLocationChanged and
        /// CleanupAsync read its Handle, so they depend on source initialization having run first.
        /// </summary>
        private WindowInteropHelper _windowHelper;

        /// <summary>
        /// Set in Window_Loaded when the client status evaluation demands an update.
        /// OnUpdateDownloadFinished reads it once and clears it, then installs without asking the
        /// user.
        /// </summary>
        private bool _forceUpdate;
        /// <summary>
        /// Becomes true on the pass through OnClosing that lets the window close. Any later Closing
        /// events return at once without touching the cancel flag.
        /// </summary>
        private bool _isClosing;
        /// <summary>
        /// Set by CloseForced so that the next OnClosing lets the close go through instead of
        /// queueing the close actions again.
        /// </summary>
        private bool _forceClose;
        private bool _ignoreMinimizeToTray;

        private string _trayToolTip;
        private string _trayIcon;

        public PhoneViewModel PhoneViewModel { get; set; }
        public GlobalViewModel GlobalViewModel => _applicationBaseUI.GlobalViewModel;

        /// <summary>
        /// Hook added in Window_SourceInitialized and removed in CleanupAsync. It returns zero and
        /// leaves handled as false, so every window message continues to default processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }


        public MainViewModel ViewModel { get; set; }

        /// <summary>
        /// Starts as true. Bindings see later changes through the AppDisabled property, which
        /// raises PropertyChanged.
        /// </summary>
        private bool _appDisabled = true;

        public MainWindow(Model.ApplicationBase applicationBase)
        {
            _applicationBaseUI = applicationBase;
            _applicationBase = ApplicationBaseX.Instance();

            try
            {
                // An icon file placed next to the executable takes precedence over the bundled
                // resource path. Any exception while building or checking the path falls back to
                // the resource path.
                string s1 = AppDomain.CurrentDomain.BaseDirectory + @"Tray.ico";
                _trayIcon = File.Exists(s1) ? s1 : @"./Resources/Tray.ico";
            }
            catch (Exception e)
            {
                _trayIcon = @"./Resources/Tray.ico";
            }

            // The tray tooltip starts as the product name and can be replaced through the
            // TrayToolTip property.
            _trayToolTip = Utils.WhitelabelProductname;

            // The notifier is created before the view model and before InitializeComponent, so
            // later handlers can set its ParentWindowPositionAndSize without a null check.
            _applicationBaseUI.NOTIFIER = new NotifierWindow(_applicationBaseUI);
            _applicationBaseUI.NOTIFIER.StayOpenMilliseconds = 2000000000;

            ViewModel = new MainViewModel(_applicationBaseUI);

            // The returned string is discarded, so the call is made only for its effect inside
            // Localization. It comes before InitializeComponent, so that effect happens before the
            // XAML is loaded.
            Localization.GetString("__DummyStringForDisplayingCorrcectLanguage_NeverDeleteMe__");

            try
            {
                // Only a XamlParseException is caught. Its message is handed to SkinManager to
                // check for a corrupt SVG image, and construction then continues. Any other
                // exception propagates to the caller.
                InitializeComponent();
            }
            catch (XamlParseException e)
            {
                SkinManager.CheckExceptionMessageForCorruptSVGImage(e.Message);
            }

            // Publishes the XAML button bar. OnStartupFinished later reaches it again through
            // App.Current.ApplicationBase to refresh its bindings.
            _applicationBaseUI.MainButtonBar = buttonBar;

            WindowState = _applicationBaseUI.WindowState;
            // The minimized-to-tray state overrides the stored window state. OnStartupFinished
            // later hides the window completely in that case.
            if (_applicationBaseUI.MinimizedToTray)
            {
                WindowState = WindowState.Minimized;
            }

            // Every subscription added here has a matching removal in CleanupAsync. A handler
            // added in one place without the other keeps this window referenced by the singleton's
            // events, and it would fire again after a logout.
            _applicationBase.EVENTS.SettingsLoaded += OnSettingsLoaded;
            _applicationBase.EVENTS.MyPEPStateChanged += OnMyPEPStateChanged;

            _applicationBase.EVENTS.KeyPress += OnKeyPress;

            _applicationBase.EVENTS.MissedCallsAvailable += OnMissedCallsAvailable;
            _applicationBase.EVENTS.MissedVoicemessagesAvailable += OnMissedVoicemessagesAvailable;
            _applicationBase.EVENTS.XmppConnected += OnXmppConnected;
            _applicationBase.EVENTS.SipConnected += OnSipConnected;

            _applicationBase.EVENTS.UpdateAvailable += OnUpdateAvailable;
            _applicationBase.EVENTS.UpdateDownloadFinished += OnUpdateDownloadFinished;

            _applicationBase.EVENTS.DisplayError += OnDisplayError;
            _applicationBase.EVENTS.DisplayWarning += OnDisplayWarning;
            _applicationBase.EVENTS.DisplayInfo += OnDisplayInfo;
            _applicationBase.EVENTS.RemoveInfo += OnRemoveInfo;

            _applicationBase.EVENTS.VolumeChange += OnVolumeChange;
            _applicationBase.EVENTS.ActiveCallsChanged += OnActiveCallsChanged;

            _applicationBase.EVENTS.StartupFinished += OnStartupFinished;
            _applicationBase.EVENTS.LogoLoaded += OnLogoLoaded;
            _applicationBase.EVENTS.MyXmppConnectionStateChanged += OnMyXmppConnectionStateChanged;
            _applicationBase.EVENTS.OpenChat += OnOpenChat;

            _applicationBase.EVENTS.QuickLogin += OnQuickLogin;

            _applicationBase.CallCenter.ForcedLogout += OnForcedLogout;

            // Switcher's static reference to this window is read back in btnNumpad_Click and
            // OnOpenChat, and it is the window whose page Switcher.Switch changes.
            Switcher.mainWindow = this;

            this.Title = Utils.WhitelabelProductname;
            this.MinWidth = SkinManager.Skin.Common.MinimumWindowWidth;

            logoGrid.Margin = new Thickness(SkinManager.Skin.Common.LogoMarginLeft, 0, 0, 0);
        }

        /// <summary>
        /// Setting DataContext to null and then back makes WPF re-evaluate every binding. Assigning
        /// the same object again directly would not raise a change, so properties without change
        /// notification (such as PhoneViewModel) would stay stale.
        /// </summary>
        private void RefreshDataContext()
        {
            var dataContext = this.DataContext;
            this.DataContext = null;
            this.DataContext = dataContext;
        }
        
        /// <summary>
        /// Raised once the domain side has finished starting up. It refreshes the name binding,
        /// sets the presence marker, gets the phone view model, shows the phone page, closes the
        /// splash screen and applies the tray, call-center and location state. Because it is async
        /// void, an exception after an await goes to the dispatcher rather than to the caller.
        /// </summary>
        private async void OnStartupFinished()
        {
            OnPropertyChanged("MyName");

            // The presence marker is a UI element, so the update is queued on the application
            // dispatcher. A null MyJid leaves the text null through the ?. operator.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                presenceSelectionMarker.JabberID = _applicationBase.MyJid;
                presenceSelectionMarker.Text = _applicationBase.MyJid?.User;
            }));

            // The cache key is the type's full name. The cached instance survives until
            // CleanupAsync clears ViewModelCache, so a login after a logout creates a fresh
            // PhoneViewModel.
            if (_applicationBaseUI.ViewModelCache.ContainsKey(typeof(PhoneViewModel).FullName))
            {
                this.PhoneViewModel = (PhoneViewModel) _applicationBaseUI.ViewModelCache[typeof(PhoneViewModel).FullName];
            }
            else
            {
                this.PhoneViewModel = await PhoneViewModel.CreateAsync(_applicationBaseUI);
                _applicationBaseUI.ViewModelCache.Add(typeof(PhoneViewModel).FullName, this.PhoneViewModel);
            }

            // PhoneViewModel has a plain setter without change notification. Bindings only see the
            // new instance after this refresh, so the refresh must follow the assignment above.
            this.RefreshDataContext();
            Switcher.Switch(await PhonePage.CreateAsync(_applicationBaseUI));

            Splasher.CloseSplash();

            if (_applicationBaseUI.MinimizedToTray)
            {
                log.Debug("Minimize to tray");
                this.Hide();
            }

            // App.Current may be null, in which case the refresh of the button bar's bindings is
            // skipped. Otherwise it uses the same null-and-restore technique as
            // RefreshDataContext.
            FrameworkElement mbb = App.Current?.ApplicationBase.MainButtonBar;
            if (mbb != null)
            {
                object dataContext = mbb.DataContext;
                mbb.DataContext = null;
                mbb.DataContext = dataContext;
            }

            // The stored global value must equal "true" exactly (an ordinal comparison). Any other
            // value, or a user who is not a call center agent, leaves the mini view closed.
            if (_applicationBase.IsCallCenterAgent && SettingsController.GetGlobal("IsCallCenterOpen") == "true")
            {
                OpenCallCenterMini();
                GlobalViewModel.CallCenterMiniVisible = true;
            }

            // A null result shows a persistent warning offering to open the Windows location
            // settings or to ignore the warning.
            if (LocationInfo.GetLocationInfo() == null)
            {
                this.DisplayMissingLocationInfo();
            }

            _applicationBaseUI.WaitCursor(false);
        }

        /// <summary>
        /// Tears down the logged-in session in a fixed order: dispose the phone view model,
        /// unsubscribe every handler, log out unless auto-login is kept, clear the caches,
        /// disconnect, remove the tray icon and hook, close XMPP and SIP, close the notifier, then
        /// exit or show the login window. The wait cursor set at the start is cleared at the end.
        /// </summary>
        private async Task CleanupAsync()
        {
            log.Debug("");
            _applicationBaseUI.WaitCursor(true);

            // Assumes OnStartupFinished has already assigned PhoneViewModel.
            PhoneViewModel.Dispose();

            _applicationBase.EVENTS.SettingsLoaded -= OnSettingsLoaded;
            _applicationBase.EVENTS.MyPEPStateChanged -= OnMyPEPStateChanged;

            _applicationBase.EVENTS.KeyPress -= OnKeyPress;

            _applicationBase.EVENTS.MissedCallsAvailable -= OnMissedCallsAvailable;
            _applicationBase.EVENTS.MissedVoicemessagesAvailable -= OnMissedVoicemessagesAvailable;
            _applicationBase.EVENTS.XmppConnected -= OnXmppConnected;
            _applicationBase.EVENTS.SipConnected -= OnSipConnected;

            _applicationBase.EVENTS.UpdateAvailable -= OnUpdateAvailable;
            _applicationBase.EVENTS.UpdateDownloadFinished -= OnUpdateDownloadFinished;

            _applicationBase.EVENTS.DisplayError -= OnDisplayError;
            _applicationBase.EVENTS.DisplayWarning -= OnDisplayWarning;
            _applicationBase.EVENTS.DisplayInfo -= OnDisplayInfo;
            _applicationBase.EVENTS.RemoveInfo -= OnRemoveInfo;

            _applicationBase.EVENTS.VolumeChange -= OnVolumeChange;
            _applicationBase.EVENTS.ActiveCallsChanged -= OnActiveCallsChanged;

            _applicationBase.EVENTS.StartupFinished -= OnStartupFinished;
            _applicationBase.EVENTS.LogoLoaded -= OnLogoLoaded;
            _applicationBase.EVENTS.MyXmppConnectionStateChanged -= OnMyXmppConnectionStateChanged;
            _applicationBase.EVENTS.OpenChat -= OnOpenChat;

            _applicationBase.EVENTS.QuickLogin -= OnQuickLogin;

            _applicationBase.CallCenter.ForcedLogout -= OnForcedLogout;

            // The server logout is skipped only when the app is shutting down and automatic login
            // applies. A missing setting falls back to the default value stored under
            // "automaticlogin". A logout from the UI, where IsShutdown is false, always calls
            // LogoutAsync.
            if (_applicationBaseUI.IsShutdown && (_applicationBase.Settings.GetBoolValue(typeof(SettingAutomaticLogin)) ?? (bool)QUAROZO.Domain.Services.Settings.Settings.GetDefaultValue("automaticlogin")))
            {
                // do not logout
            }
            else
            {
                // Uses the application-wide shutdown token, so a cancelled shutdown aborts the
                // request.
                await RESTWebservice.Instance().LogoutAsync(_applicationBase.ApplicationShutdowncancellationToken);
            }

            // Runs after the server logout. It drops the hot keys, the cached view models and
            // pages, and the local history, so a following login starts empty.
            _applicationBaseUI.HotKeys.Exit();
            _applicationBaseUI.ViewModelCache.Clear();
            _applicationBaseUI.PageCache.Clear();
            _applicationBase.HistorieHandler.ClearHistorie();
            await _applicationBase.KontaktVerlaufHandler.ClearAsync();

            ApplicationBaseX.Instance().Disconnect();
            Splasher.CloseSplash();

            // The tray icon is declared in XAML. Disposing it removes it from the notification
            // area before the window is hidden.
            MyNotifyIcon.Dispose();

            // Removes the hook only when a native handle exists, mirroring the AddHook call in
            // Window_SourceInitialized.
            if (_windowHelper.Handle != IntPtr.Zero)
            {
                HwndSource.FromHwnd(_windowHelper.Handle).RemoveHook(WndProc);
            }

            this.Hide();

            _applicationBaseUI.GlobalViewModel.CloseCallCenterMiniWithoutSavingStatus();

            // Logout and cleanup
            if (_applicationBase?.XMPPInterface != null)
            {
                // The XMPP disconnect is awaited before ExitAsync, so the two steps never overlap.
                await _applicationBase.XMPPInterface.DisconnectAsync();
                await _applicationBase.XMPPInterface.ExitAsync();
            }

            if (_applicationBase?.SIPInterface != null)
            {
                _applicationBase.SIPInterface.Disconnect();
                if (_applicationBase.OutlookPlug != null)
                {
                    // The Outlook plug-in is told that the user is unregistered through a
                    // JSON-serialized UserUnregistered message sent under its ID. This happens
                    // only when both the SIP interface and the plug-in exist.
                    UserUnregistered message = new UserUnregistered();
                    string s = JsonConvert.SerializeObject(message);
                    _applicationBase.OutlookPlug.SendMessage(UserUnregistered.ID, s);
                }
            }

            if (_applicationBaseUI.NOTIFIER != null)
            {
                log.Info("Destroy taskbar notifier");
                _applicationBaseUI.NOTIFIER.Close();
            }

            // Clears the HTTP flag and then raises LoggedIn, so bindings and the presence check in
            // DoCloseWindowActionsAsync see the logged-out state.
            _applicationBase.HttpConnected = false;
            _applicationBaseUI.GlobalViewModel.OnPropertyChanged("LoggedIn");

            // IsShutdown is true for a real quit. Logout clears it, which makes this method open a
            // new LoginWindow after Exit instead of ending the process path.
            _applicationBaseUI.Exit(_applicationBaseUI.IsShutdown);
            if (!_applicationBaseUI.IsShutdown)
            {
                Window loginWindow = new LoginWindow(_applicationBaseUI);
                loginWindow.Show();
            }

            this._applicationBaseUI.WaitCursor(false);
        }

        private void OnQuickLogin(string data)
        {
            // BeginInvoke queues the work on this window's dispatcher, so HandleQuickLogin and its
            // modal dialog run on the UI thread whichever thread raised the event.
            this.Dispatcher.BeginInvoke(new Action(() => { HandleQuickLogin(data); }));
        }

        private void HandleQuickLogin(string data)
        {
            // The URL data is parsed first. QuickLoginService.Alias and Url are then read to fill
            // the %t and %s placeholders; for example, an alias "office" replaces every "%t" in
            // the localized text.
            QuickLoginService.HandleQuickLoginUrl(data);

            string message = Localization.GetString("Message_QuickLogin_ReceivedNotYetLoggedIn")
                .Replace("%t", QuickLoginService.Alias)
                .Replace("%s", QuickLoginService.Url);

            var res = new MessageView(
                Localization.GetString("Message_QuickLogin_Header"),
                message,
                true,
                "",
                false)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.ShowDialog();

            // On confirmation, Logout is started; it can still stop on active calls or a cancelled
            // dialog. Declining calls Reset, which discards the parsed quick-login data.
            if (res == true)
            {
                Logout();
            }
            else
            {
                QuickLoginService.Reset();
            }
        }

        /// <summary>
        /// Adds a warning banner that stays until dismissed. appInfoButton_Click opens the Windows
        /// location dialog for the first button and only removes the banner for the second.
        /// </summary>
        public void DisplayMissingLocationInfo()
        {
            List<AppInformationButton> buttons = new()
            {
                new AppInformationButton()
                {
                    Id = "AppInfoButton_OpenLocationSettings",
                    Text = Localization.GetString("AppInfo_Button_LocationInfo_Open"),
                },
                new AppInformationButton()
                {
                    Id = "AppInfoButton_IgnoreLocationSettings",
                    Text = Localization.GetString("AppInfo_Button_LocationInfo_Ignore"),
                },
            };
            _applicationBaseUI.AppInformationManager.Add(
                "MissingLocationInfo",
                Localization.GetString("AppInfo_MissingLocationInfo"),
                AppInformationManager.AppInformationType.Warning,
                buttons,
                true,
                false,
                AppInformationManager.AppInformationDestructMode.Infinite);
        }

        /// <summary>
        /// Exposes the manager's collection for binding, so banners added or removed through the
        /// manager appear in this window.
        /// </summary>
        public ObservableCollection<IAppInformation> AppInformations => _applicationBaseUI.AppInformationManager.AppInformations;

        public bool AppDisabled
        {
            get { return _appDisabled; }
            set
            {
                _appDisabled = value;
                OnPropertyChanged("AppDisabled");
            }
        }

        /// <summary>
        /// Property names are passed as plain strings, such as "MyName" or "Participant", and must
        /// match the property names exactly, or bindings will not refresh.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Uses the user's own status message when it contains text. A null, empty or whitespace
        /// message falls back to the default text for the current status.
        /// </summary>
        public string PresenceMessage =>
            string.IsNullOrWhiteSpace(PEPStatusHandler.Instance().CurrentPEPStatusMessage) ? PEPStatusHandler.GetStateMessageDefault(PEPStatusHandler.Instance().CurrentPEPStatus) : PEPStatusHandler.Instance().CurrentPEPStatusMessage;

        /// <summary>
        /// A new PresenceInfo is built on every read. Bindings only pick up a change when
        /// OnMyPEPStateChanged raises the notification.
        /// </summary>
        public PresenceInfo PresenceInfo => new PresenceInfo() { State = PEPStatusHandler.Instance().CurrentPEPStatus };

        /// <summary>
        /// Read live from the singleton with no own change notification. OnStartupFinished raises
        /// MyName and OnSipConnected raises Participant.
        /// </summary>
        public string MyName => ApplicationBaseX.Instance().MyHumanReadableName;

        public string Participant => ApplicationBaseX.Instance().MyNumber;

        public string TrayToolTip
        {
            get { return _trayToolTip; }
            set
            {
                _trayToolTip = value;
                OnPropertyChanged("TrayToolTip");
            }
        }

        public string TrayIcon
        {
            get { return _trayIcon; }
            set
            {
                _trayIcon = value;
                OnPropertyChanged("TrayIcon");
            }
        }

        /// <summary>
        /// A null jid leaves the marker unchanged. Otherwise the update is queued on the
        /// application dispatcher because the marker is a UI element.
        /// </summary>
        public void UpdatePresenceMarker(Jid jid, int reasonCode)
        {
            if (jid != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    presenceSelectionMarker.JabberID = jid;
                    presenceSelectionMarker.Text = jid?.User;
                }));
            }
        }

        public object CurrentPage => contentHolder.Content;

        /// <summary>
        /// Recorded by both Navigate overloads. OnOpenChat compares it with the chat page type to
        /// avoid reopening a chat page that is already shown.
        /// </summary>
        public System.Type CurrentPageType { get; private set; }

        /// <summary>
        /// A null page is ignored and the current content stays.
        /// </summary>
        public void Navigate(UserControl nextPage)
        {
            if (nextPage == null)
            {
                return;
            }

            log.Debug(nextPage.GetType().Name);
            this.CurrentPageType = nextPage.GetType();
            this.contentHolder.Content = nextPage;
        }

        /// <summary>
        /// This overload has no null check. The page is displayed before the ISwitchable check, so
        /// when it throws ArgumentException, the page is already the current content.
        /// </summary>
        public void Navigate(UserControl nextPage, object state)
        {
            log.Debug(nextPage.GetType().Name);
            this.CurrentPageType = nextPage.GetType();
            this.contentHolder.Content = nextPage;

            ISwitchable s = nextPage as ISwitchable;
            if (s != null)
            {
                s.UtilizeState(state);
            }
            else
            {
                throw new ArgumentException("NextPage is not ISwitchable! " + nextPage.Name.ToString());
            }
        }

        private void OnXmppConnected(Jid myJid)
        {
            // Only an explicit true activates calendar presence. A missing or false setting does
            // nothing.
            if (_applicationBase.Settings.GetBoolValue(typeof(SettingEnableOutlookPresence)) == true)
            {
                _applicationBase.OutlookCalendarPresence.ActivateCalendarPresenceAsync(true);
            }
        }

        private void OnSipConnected(object sender, EventArgs e)
        {
            // Participant reads the SIP number, so its binding is refreshed once SIP has
            // connected.
            OnPropertyChanged("Participant");

            #region Check MIC

            // The microphone access check is skipped on a terminal server. The capture device name
            // may be null when no current capture device exists.
            if (!RdpUtils.IsRunningOnTerminalServer())
            {
                string deviceName = _applicationBase.AudioDeviceService.GetCurrentCaptureDevice()?.FriendlyName;
                Utilities.CheckMicrophoneAccessibility(_applicationBase, _applicationBaseUI, deviceName);
            }

            #endregion
        }

        /// <summary>
        /// Raised when settings are available. It marks them loaded (btnEinstellungen_Click checks
        /// this) and applies each setting, falling back to 0 or false when a value is missing. It
        /// ends with an update check whose mode follows the auto-update setting.
        /// </summary>
        private void OnSettingsLoaded(object sender, EventArgs e)
        {
            _applicationBase.SettingsLoaded = true;
            _applicationBase.LogLevelBeyondDebug = _applicationBase.Settings.GetIntValue(typeof(SettingLogLevelBeyondDebug)) ?? 0;
            GlobalViewModel.ShowLogo = _applicationBase.Settings.GetBoolValue(typeof(SettingShowLogo)) ?? false;
            _applicationBase.IsCtiActive = _applicationBase.Settings.GetBoolValue(typeof(SettingIsCti)) ?? false;

            MainButtonBar.Update();
            // Sets Topmost on the application's main window rather than on this instance.
            Application.Current.MainWindow.Topmost = _applicationBase.Settings.GetBoolValue(typeof(SettingAlwaysOnTop)) ?? false;
            Utils.SetAutostart(_applicationBase.Settings.GetBoolValue(typeof(SettingAppAutostart)) ?? false);

            _applicationBaseUI.AutoUpdate.CheckingForUpdatesAsync(_applicationBase.Settings.GetBoolValue(typeof(SettingAutoUpdate)) ?? false);
        }

        /// <summary>
        /// Progress is a fraction multiplied by 100 and truncated, so 0.456 becomes 45, which
        /// replaces "%progress" as "45%". The first call adds the banner and later calls update its
        /// text. OnUpdateDownloadFinished removes it.
        /// </summary>
        public void OnDownloadProgressNotification(float progress, long totalSize)
        {
            string message = Localization.GetString("AppInfo_DownloadUpdate");
            int p = (int)(progress * 100.0f);
            message = message.Replace("%progress", Convert.ToString(p) + "%");

            if (_applicationBaseUI.AppInformationManager.Exists("DownloadUpdate"))
            {
                _applicationBaseUI.AppInformationManager.Update("DownloadUpdate", message);
            }
            else
            {
                _applicationBaseUI.AppInformationManager.Add("DownloadUpdate", message, AppInformationManager.AppInformationType.Execution, null, true, true, AppInformationManager.AppInformationDestructMode.Infinite);
            }
        }

        /// <summary>
        /// A false value does nothing here. Flashing stops only through a mouse press in the window
        /// (Window_PreviewMouseDown).
        /// </summary>
        private void OnMissedCallsAvailable(bool available)
        {
            if (available)
            {
                NotifyMissedCallsAndVoicemessages();
            }
        }

        private void OnMissedVoicemessagesAvailable(bool available)
        {
            if (available)
            {
                NotifyMissedCallsAndVoicemessages();
            }
        }

        /// <summary>
        /// Flashing is started only when it is not already on, so repeated notifications do not
        /// restart it.
        /// </summary>
        private void NotifyMissedCallsAndVoicemessages()
        {
            if (!_isTaskbarFlashing)
            {
                FlashingTaskbar(true);
            }
        }

        /// <summary>
        /// Each button carries the AutoUpdateInfo as UserData, which appInfoButton_Click reads to
        /// show the release notes or start the download. The banner is added through the
        /// dispatcher.
        /// </summary>
        private void OnUpdateAvailable(AutoUpdateInfo autoUpdateInfo)
        {
            String infomessage = Localization.GetString("AppInfo_UpdateAvailable");
            infomessage = infomessage.Replace("%version", autoUpdateInfo.ClientVersion);

            List<AppInformationButton> buttons = new()
            {
                new AppInformationButton()
                {
                    Id = "AppInfoButton_UpdateInfos",
                    Text = Localization.GetString("AppInfo_Button_UpdateInfos"),
                    UserData = autoUpdateInfo,
                },
                new AppInformationButton()
                {
                    Id = "AppInfoButton_DownloadUpdate",
                    Text = Localization.GetString("AppInfo_Button_DownloadUpdate"),
                    UserData = autoUpdateInfo,
                },
                new AppInformationButton()
                {
                    Id = "AppInfoButton_IgnoreUpdate",
                    Text = Localization.GetString("AppInfo_Button_IgnoreUpdate"),
                },
            };
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _applicationBaseUI.AppInformationManager.Add(
                    "UpdateAvailable",
                    infomessage,
                    AppInformationManager.AppInformationType.Info,
                    buttons,
                    true,
                    false,
                    AppInformationManager.AppInformationDestructMode.Infinite);
            }));
        }

        /// <summary>
        /// The queue name replaces "%s". Both buttons carry the queue. appInfoButton_Click either
        /// sets that queue to Active again or saves its ForcedLogoutAt value when the user ignores
        /// it.
        /// </summary>
        private void OnForcedLogout(object sender, CallCenterQueue queue)
        {
            List<AppInformationButton> buttons = new()
            {
                new AppInformationButton()
                {
                    Id = "AppInfo_Button_LoginQueueAfterForcedQueueLogout",
                    Text = Localization.GetString("AppInfo_Button_LoginQueueAfterForcedQueueLogout"),
                    UserData = queue
                },
                new AppInformationButton()
                {
                    Id = "AppInfo_Button_IgnoreForcedQueueLogout",
                    Text = Localization.GetString("AppInfo_Button_IgnoreForcedQueueLogout"),
                    UserData = queue
                },
            };
            string s = Localization.GetString("CallCenter_ForcedLogoutInfo").Replace("%s", queue.Name);
            _applicationBaseUI.AppInformationManager.Add(
                "UpdateAvailable",
                s,
                AppInformationManager.AppInformationType.Info,
                buttons,
                true,
                true,
                AppInformationManager.AppInformationDestructMode.Infinite);
        }

        private void OnUpdateDownloadFinished(string filepath)
        {
            // The progress banner from OnDownloadProgressNotification is removed first, on both
            // paths.
            _applicationBaseUI.AppInformationManager.Remove("DownloadUpdate", true);

            // A forced update (set in Window_Loaded) is installed without a prompt and the flag is
            // cleared. Otherwise a banner offers to install, with the file path as UserData.
            if (_forceUpdate)
            {
                _forceUpdate = false;
                this.Update(filepath, true);
            }
            else
            {
                List<AppInformationButton> buttons = new()
                {
                    new AppInformationButton()
                    {
                        Id = "AppInfoButton_InstallUpdate",
                        Text = Localization.GetString("AppInfo_Button_InstallUpdate"),
                        UserData = filepath,
                    },
                    new AppInformationButton()
                    {
                        Id = "AppInfoButton_IgnoreInstallDownloadedUpdate",
                        Text = Localization.GetString("AppInfo_Button_IgnoreInstallDownloadedUpdate"),
                    },
                };
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    _applicationBaseUI.AppInformationManager.Add(
                        "UpdateDownloaded",
                        Localization.GetString("AppInfo_UpdateDownloaded"),
                        AppInformationManager.AppInformationType.Info,
                        buttons,
                        true,
                        false,
                        AppInformationManager.AppInformationDestructMode.Infinite);
                }));
            }
        }

        /// <summary>
        /// The error, warning and info handlers differ only in banner type. Each adds a keyed
        /// banner without buttons in Auto destruct mode, and OnRemoveInfo removes one by the same
        /// key.
        /// </summary>
        private void OnDisplayError(string key, string message)
        {
            _applicationBaseUI.AppInformationManager.Add(key, message, AppInformationManager.AppInformationType.Error, null, false, false, AppInformationManager.AppInformationDestructMode.Auto);
        }

        private void OnDisplayWarning(string key, string message)
        {
            _applicationBaseUI.AppInformationManager.Add(key, message, AppInformationManager.AppInformationType.Warning, null, false, false, AppInformationManager.AppInformationDestructMode.Auto);
        }

        private void OnDisplayInfo(string key, string message)
        {
            _applicationBaseUI.AppInformationManager.Add(key, message, AppInformationManager.AppInformationType.Info, null, false, false, AppInformationManager.AppInformationDestructMode.Auto);
        }

        private void OnRemoveInfo(string key)
        {
            _applicationBaseUI.AppInformationManager.Remove(key, true);
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // The work is queued on the dispatcher rather than done inside the event.
            Dispatcher.BeginInvoke(new Action(() => { this.HandleWindowLocationChanged(); }));
        }

        private void HandleWindowLocationChanged()
        {
            if (!_windowLoaded)
            {
                return;
            }

            // Position is stored and passed to the notifier only in the normal state, so the
            // coordinates of a minimized or maximized window are never saved.
            if (WindowState != WindowState.Minimized && WindowState != WindowState.Maximized)
            {
                _applicationBase.Settings.SetValue(typeof(SettingWindowLeft), (int)this.Left);
                _applicationBase.Settings.SetValue(typeof(SettingWindowTop), (int)this.Top);
                _applicationBaseUI.NOTIFIER.ParentWindowPositionAndSize = new System.Drawing.Rectangle((int)this.Left, (int)this.Top, (int)this.Width, (int)this.Height);
            }

            // Any state other than minimized stops taskbar flashing. The _isTaskbarFlashing flag
            // is not changed here.
            if (WindowState != WindowState.Minimized)
            {
                TaskbarUtils.FlashWindowEx(_windowHelper.Handle, false);
            }
        }

        /// <summary>
        /// Unlike the location handler there is no window-state check, so width and height are
        /// written in any state once _windowLoaded is true.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!_windowLoaded)
            {
                return;
            }

            _applicationBase.Settings.SetValue(typeof(SettingWindowWidth), (int)this.Width);
            _applicationBase.Settings.SetValue(typeof(SettingWindowHeight), (int)this.Height);
            _applicationBaseUI.NOTIFIER.ParentWindowPositionAndSize = new System.Drawing.Rectangle((int)this.Left, (int)this.Top, (int)this.Width, (int)this.Height);
        }

        /// <summary>
        /// Queued by OnClosing. For a real shutdown it may hide to tray, stop on active calls or a
        /// declined presence prompt, and otherwise runs the shutdown tasks. When IsShutdown is
        /// false (logout), all checks are skipped and the window goes straight to cleanup.
        /// </summary>
        public async Task DoCloseWindowActionsAsync()
        {
            log.Debug("");

            if (_applicationBaseUI.IsShutdown)
            {
                log.Debug("trying shutdown");
                // Only a real shutdown can be turned into hide-to-tray. CloseIgnoreMinimizeToTray
                // and CloseApp set _ignoreMinimizeToTray so that a logout, an explicit quit, an
                // update, a client lock or a force-quit always proceeds.
                if (!_ignoreMinimizeToTray)
                {
                    // Only an explicit true hides the window. A null or false value continues
                    // toward closing.
                    bool? minimize = _applicationBase.Settings.GetBoolValue(typeof(SettingMinimizeInsteadOfClose));
                    if (minimize == true)
                    {
                        log.Debug("Minimize to tray");
                        this.Hide();
                        return;
                    }
                }

                // With calls in progress, the close stops here and a manually dismissed warning
                // offers a force-quit button. That button hangs up all calls, waits three seconds
                // and calls CloseApp.
                if (_applicationBase.Telephony != null && _applicationBase.Telephony.HasCalls())
                {
                    List<AppInformationButton> buttons = new()
                    {
                        new AppInformationButton()
                        {
                            Id = "AppInfoButton_ForceQuit",
                            Text = Localization.GetString("AppInfo_Button_ForceQuit"),
                        },
                    };
                    log.Debug("Active calls available");
                    _applicationBaseUI.AppInformationManager.Add(
                        "Warning_ActiveCalls",
                        Localization.GetString("Telephony_Warning_ActiveCalls"),
                        AppInformationManager.AppInformationType.Warning,
                        buttons,
                        true,
                        false,
                        AppInformationManager.AppInformationDestructMode.Manual);
                    return;
                }

                // The prompt only appears when the setting is true and the user is still logged
                // in. CheckForCloseStatus returns null for no prompt, or a pair whose first item
                // selects the status text and whose second is the status message.
                var showLogoutPepStateMessage = _applicationBase.Settings.GetBoolValue(typeof(SettingShowAppClosePepStateMessage));
                if (showLogoutPepStateMessage == true && _applicationBaseUI.GlobalViewModel.LoggedIn)
                {
                    var cs = PEPStatusHandler.Instance().CheckForCloseStatus();
                    if (cs != null)
                    {
                        string state;
                        // Status 2 maps to the away text and 3 to the do-not-disturb text. Any
                        // other value shows an empty status.
                        switch (cs.Item1)
                        {
                            case 2:
                                state = Localization.GetString("PresenceAway");
                                break;
                            case 3:
                                state = Localization.GetString("PresenceDnd");
                                break;
                            default:
                                state = string.Empty;
                                break;
                        }

                        Utilities.BringToFront(this);
                        string message = $"{Localization.GetString("Message_Shutdown_PepStatus")}: {state}\n{Localization.GetString("Message_Shutdown_PepMessage")}: {cs.Item2}";
                        bool? res = new MessageView(
                            Localization.GetString("Message_Shutdown_PepStatus_Header"),
                            message,
                            true,
                            "",
                            false)
                        {
                            Owner = this,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner
                        }.ShowDialog();

                        // Closing the dialog gives null and No gives false. Both cancel the close
                        // and keep the window open.
                        if (res != true)
                        {
                            return;
                        }
                    }
                }

                await Shutdown.DoShutdownTasksAsync(_applicationBaseUI, _applicationBase);
            }

            // Hide, clean up, then CloseForced. CloseForced sets _forceClose, so the Closing event
            // it raises is allowed through instead of queueing this method again.
            this.Hide();
            await CleanupAsync();
            CloseForced();
        }

        /// <summary>
        /// Sets _ignoreMinimizeToTray before sending the window message, so the close that follows
        /// skips the hide-to-tray check.
        /// </summary>
        public void CloseApp()
        {
            log.Info("Closing app");
            _ignoreMinimizeToTray = true;
            Utils.SendAppMessage(this, 61536);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        
        private void OnMyPEPStateChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("PresenceMessage");
            OnPropertyChanged("PresenceInfo");
        }

        /// <summary>
        /// Restores the stored position and size when that setting is true, taking width and height
        /// only when greater than 0. It then clamps the window to the screen, marks it loaded and
        /// evaluates the client status from the server. As an async void handler, only
        /// NotSupportedException is caught; other exceptions go to the dispatcher.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_applicationBase.Settings.GetBoolValue(typeof(SettingSaveWindowPositionAndSize)) == true)
            {
                int? wleft = _applicationBase.Settings.GetIntValue(typeof(SettingWindowLeft));
                if (wleft.HasValue)
                {
                    wleft = _applicationBase.Settings.GetIntValue(typeof(SettingWindowLeft));
                    this.Left = wleft.Value;
                }

                int? wtop = _applicationBase.Settings.GetIntValue(typeof(SettingWindowTop));
                if (wtop.HasValue)
                {
                    wtop = _applicationBase.Settings.GetIntValue(typeof(SettingWindowTop));
                    this.Top = wtop.Value;
                }

                int? width = _applicationBase.Settings.GetIntValue(typeof(SettingWindowWidth));
                if (width.HasValue)
                {
                    if (_applicationBase.Settings.GetIntValue(typeof(SettingWindowWidth)) > 0)
                    {
                        width = _applicationBase.Settings.GetIntValue(typeof(SettingWindowWidth));
                        this.Width = width.Value;
                    }
                }

                int? height = _applicationBase.Settings.GetIntValue(typeof(SettingWindowHeight));
                if (height.HasValue)
                {
                    if (_applicationBase.Settings.GetIntValue(typeof(SettingWindowHeight)) > 0)
                    {
                        height = _applicationBase.Settings.GetIntValue(typeof(SettingWindowHeight));
                        this.Height = height.Value;
                    }
                }
            }

            // Runs after the restore, so saved coordinates from a screen that is no longer present
            // are clamped before _windowLoaded allows them to be saved again.
            this.CheckWindowPosition();

            _windowLoaded = true;

            // Registered before the status check, so a forced update started by the evaluation can
            // report progress.
            _applicationBaseUI.AutoUpdate.RegisterForDownloadProgressNotification(OnDownloadProgressNotification);

            try
            {
                ClientStatus cs = await RESTWebservice.Instance().GetClientStatusAsync(_applicationBase.ApplicationShutdowncancellationToken);

                ClientStatusService.ClientStatusEvaluationResult ret = await ClientStatusService.EvaluateStatusAsync(_applicationBase, _applicationBaseUI, this, cs);
                // Shutdown closes through CloseApp. ForceUpdate only sets the flag, which
                // OnUpdateDownloadFinished uses once a download finishes. Any other result does
                // nothing.
                switch (ret)
                {
                    case ClientStatusService.ClientStatusEvaluationResult.Shutdown:
                        {
                            CloseApp();
                            break;
                        }
                    case ClientStatusService.ClientStatusEvaluationResult.ForceUpdate:
                        {
                            _forceUpdate = true;
                            break;
                        }
                }
            }
            catch (NotSupportedException ex)
            {
                log.Warn(ex.Message);
            }
        }

        /// <summary>
        /// The first call cancels the close and queues DoCloseWindowActionsAsync. A later call
        /// after CloseForced sets _isClosing and lets the close through. Any further calls return
        /// without changing e.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (_isClosing)
            {
                return;
            }

            e.Cancel = true;

            if (_forceClose)
            {
                _isClosing = true;
                e.Cancel = false;
                base.OnClosing(e);
                return;
            }

            // The async close actions run after this Closing event has returned, because the close
            // must be cancelled synchronously while the work itself awaits dialogs and network
            // calls.
            Dispatcher.BeginInvoke(new Func<Task>(this.DoCloseWindowActionsAsync), DispatcherPriority.Normal);
        }

        public void CloseForced()
        {
            _forceClose = true;
            this.Close();
        }

        /// <summary>
        /// Used by Logout. It sets the flag that the existing comment in DoCloseWindowActionsAsync
        /// relies on and then starts the normal close sequence.
        /// </summary>
        public void CloseIgnoreMinimizeToTray()
        {
            _ignoreMinimizeToTray = true;
            this.Close();
        }

        /// <summary>
        /// Creates the native handle that the flashing, location and cleanup code need, attaches
        /// WndProc, and registers this window as the current one in the UI context.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            _windowHelper = new WindowInteropHelper(this);
            _windowHelper.EnsureHandle();
            HwndSource.FromHwnd(_windowHelper.Handle).AddHook(WndProc);
            _applicationBaseUI.CurrentWindow = this;
        }

        private void appError_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each banner's Grid carries its IAppInformation in Tag. A click removes the banner
            // unless it is marked Undeletable, and the three handlers below follow the same
            // pattern.
            IAppInformation appError = (IAppInformation)((Grid)sender).Tag;

            if (appError != null && !appError.Undeletable)
            {
                _applicationBaseUI.AppInformationManager.Remove(appError, false);
            }
        }

        private void appWarning_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IAppInformation appWarning = (IAppInformation)((Grid)sender).Tag;

            if (appWarning != null && !appWarning.Undeletable)
            {
                _applicationBaseUI.AppInformationManager.Remove(appWarning, false);
            }
        }

        private void appInfo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IAppInformation appInfo = (IAppInformation)((Grid)sender).Tag;

            if (appInfo != null && !appInfo.Undeletable)
            {
                _applicationBaseUI.AppInformationManager.Remove(appInfo, false);
            }
        }

        private void appExecution_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IAppInformation appInfo = (IAppInformation)((Grid)sender).Tag;

            if (appInfo != null && !appInfo.Undeletable)
            {
                _applicationBaseUI.AppInformationManager.Remove(appInfo, false);
            }
        }

        public void FlashingTaskbar(bool flash)
        {
            // Dispatcher.Invoke runs synchronously on the UI thread. If Application.Current is
            // null, nothing happens and _isTaskbarFlashing keeps its previous value.
            Application.Current?.Dispatcher.Invoke(new Action(() =>
            {
                TaskbarUtils.FlashWindowEx(_windowHelper.Handle, flash);

                _isTaskbarFlashing = flash;
            }));
        }

        /// <summary>
        /// When the window does not fit, it is shrunk to the primary working area and centered
        /// using only the area's width and height. For example, a 1920x1040 area and a 2000x900
        /// window give width 1920, height 900, Left 0 and Top 70.
        /// </summary>
        private void CheckWindowPosition()
        {
            if (!ScreenUtils.FitsOnScreen(this.Left, this.Top, this.Width, this.Height))
            {
                System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                this.Width = Math.Min(workingArea.Width, this.Width);
                this.Height = Math.Min(workingArea.Height, this.Height);
                this.Left = (workingArea.Width - this.Width) / 2;
                this.Top = (workingArea.Height - this.Height) / 2;
            }
        }

        /// <summary>
        /// Each navigation button awaits the page's CreateAsync and passes the result to
        /// Switcher.Switch.
        /// </summary>
        private async void btnCallHistory_Click(object sender, AppButtonClickedEventArgs e)
        {
            Switcher.Switch(await CallHistoryPage.CreateAsync(_applicationBaseUI));
        }

        private async void btnKontakte_Click(object sender, AppButtonClickedEventArgs e)
        {
            Switcher.Switch(await ContactsPage.CreateAsync(_applicationBaseUI));
        }

        private async void btnChat_Click(object sender, AppButtonClickedEventArgs e)
        {
            // If CreateAsync returns a null task, a completed task with a null page is awaited
            // instead, so Switch receives null rather than the await throwing.
            Switcher.Switch(await (ChatPage.CreateAsync(_applicationBaseUI, null) ?? Task.FromResult<ChatPage>(null)));
        }

        private async void btnPhone_Click(object sender, AppButtonClickedEventArgs e)
        {
            Switcher.Switch(await PhonePage.CreateAsync(_applicationBaseUI));
        }

        private async void btnVerlauf_Click(object sender, AppButtonClickedEventArgs e)
        {
            Switcher.Switch(await VerlaufPage.CreateAsync(_applicationBaseUI));
        }

        private async void btnCallCenter_Click(object sender, AppButtonClickedEventArgs e)
        {
            Switcher.Switch(await CallCenterPage.CreateAsync(_applicationBaseUI));
            // Opening the call center page also opens the mini view, unless one is already shown.
            OpenCallCenterMini();
        }

        private void OpenCallCenterMini()
        {
            // Only one CallCenterMini is created while the content holder still holds one.
            if(callcenterMiniContentHolder.Content == null)
            {
                callcenterMiniContentHolder.Content = new CallCenterMini(_applicationBaseUI);
            }
        }

        private async void btnEinstellungen_Click(object sender, AppButtonClickedEventArgs e)
        {
            // Until OnSettingsLoaded has run, the settings page is not opened and a warning is
            // shown instead. The clicked element is set enabled again before returning.
            if (!_applicationBase.SettingsLoaded)
            {
                _applicationBaseUI.AppInformationManager.Add(
                    "SettingsNotYetLoaded",
                    Localization.GetString("AppInfo_SettingsNotYetLoaded"),
                    AppInformationManager.AppInformationType.Warning,
                    null,
                    true,
                    true,
                    AppInformationManager.AppInformationDestructMode.Auto);
                ((UIElement)sender).IsEnabled = true;
                return;
            }

            Switcher.Switch(await SettingsPage.CreateAsync(_applicationBaseUI));
        }

        private void btnLogout_Click(object sender, AppButtonClickedEventArgs e)
        {
            this.Logout();
        }

        /// <summary>
        /// Stops if calls are active. Otherwise it asks for confirmation with an option to delete
        /// the stored login data, removes the cached contacts and the current profile setting, and
        /// closes with IsShutdown false so CleanupAsync shows the login window.
        /// </summary>
        private void Logout()
        {
            if (_applicationBase.Telephony != null && _applicationBase.Telephony.HasCalls())
            {
                _applicationBaseUI.AppInformationManager.Add(
                    "Warning_ActiveCalls",
                    Localization.GetString("Telephony_Warning_LogoutActiveCalls"),
                    AppInformationManager.AppInformationType.Warning,
                    null,
                    true,
                    false,
                    AppInformationManager.AppInformationDestructMode.Auto);
                return;
            }

            var dialog = new MessageView(
                Localization.GetString("Logout_Warning_Title"),
                Localization.GetString("Logout_Warning_Message"),
                true,
                Localization.GetString("Logout_DeleteLoginInfo"),
                false)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            bool? res = dialog.ShowDialog();

            if (res != true)
            {
                return;
            }

            log.Info("Logout");

            // With the delete option chosen, the profile stored under "#" plus its name is
            // removed, and the profile setting is deleted with true. A null current profile skips
            // both steps.
            if (dialog.IsOption1)
            {
                LoginProfile lp = LoginProfile.GetCurrentLoginProfile();
                if (lp != null)
                {
                    LoginProfile.Delete("#" + lp.Name);
                    Shutdown.DeleteCurrentLoginProfileSetting(_applicationBase, true);
                }
            }

            ContactRepository.Instance().Dispose(); // remove cached contacts
            Shutdown.DeleteCurrentLoginProfileSetting(_applicationBase, false);

            _applicationBaseUI.IsShutdown = false;
            this.CloseIgnoreMinimizeToTray();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Key events are raised with empty text and their KeyEventArgs. OnKeyPress sees the
            // text as blank and passes them to HandleKeyPressAsync.
            _applicationBase.EVENTS.RaiseKeyPress(string.Empty, e);
        }

        private void Window_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only input starting with a letter, a digit, "*", "+" or "#" is considered, and only
            // single characters are raised. For example, "5" passes, "-" fails the first check,
            // and a two-letter composition fails the length check.
            if (string.IsNullOrEmpty(e.Text) || !(char.IsLetterOrDigit(e.Text[0]) || e.Text == "*" || e.Text == "+" || e.Text == "#"))
            {
                return;
            }

            if (e.Text.Length == 1)
            {
                _applicationBase.EVENTS.RaiseKeyPress(e.Text, null);
            }
        }

        private async void btnMakeCall_Click(object sender, AppButtonClickedEventArgs e)
        {
            this.popupNumpad.IsOpen = false;
            // The dial box text is sent as typed, and the box is cleared once the call attempt has
            // been awaited.
            await _applicationBaseUI.CallService.MakeCallAsync(textBoxMainLine.Text);
            textBoxMainLine.Text = string.Empty;
        }

        private void btnNumpad_Click(object sender, AppButtonClickedEventArgs e)
        {
            // Moving focus away from the dial box lets typed digits reach HandleTextInput, which
            // ignores input while the dial box has focus.
            Switcher.mainWindow.focusCollector.Focus();
            this.popupNumpad.IsOpen = !this.popupNumpad.IsOpen;
        }

        private void btnCloseNumpad_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.popupNumpad.IsOpen = false;
        }

        private void OnNumpadClick(object sender, NumPadButtonClickedEventArgs e)
        {
            // DTMF is attempted in a connected call, as for typed digits (HandleTextInput). If
            // sending fails, or no call is connected, the digit goes into the dial box instead.
            if (_applicationBase.Telephony.HasActiveCall())
            {
                if (_applicationBase.Telephony.SendDTMF(e.Value))
                {
                    return;
                }
            }

            textBoxMainLine.Text += e.Value;
        }

        /// <summary>
        /// Dispatches on the banner button's Id. Every branch except the release-notes view ends by
        /// removing the banner, and the ignore buttons rely on that removal alone.
        /// </summary>
        private async void appInfoButton_Click(object sender, RoutedEventArgs e)
        {
            Button appInfoButton = (Button)sender;
            AppInformationButton button = (AppInformationButton)appInfoButton.Tag;
            bool removeAppInformation = true;

            if (button.Id == "AppInfoButton_UpdateInfos")
            {
                if (button.UserData is AutoUpdateInfo autoUpdateInfo)
                {
                    string message = Utils.BuildUpdateInfo(autoUpdateInfo.ReleaseNotesFormat, autoUpdateInfo.ReleaseNotes, autoUpdateInfo.ReleaseNotesUrl);
                    new HTMLViewer()
                    {
                        Title = Localization.GetString("AutoUpdate_UpdateInfos")
                    }.ShowFromHtml(message, true);
                }

                removeAppInformation = false;
            }
            else if (button.Id == "AppInfoButton_DownloadUpdate")
            {
                if (button.UserData is AutoUpdateInfo autoUpdateInfo)
                {
                    // The download is started without awaiting it. Its progress arrives through
                    // OnDownloadProgressNotification and its completion through the
                    // UpdateDownloadFinished event.
                    _applicationBaseUI.AutoUpdate.DownloadUpdateAsync(autoUpdateInfo.DownloadPath, _applicationBase.ApplicationShutdowncancellationToken);
                }
            }
            else if (button.Id == "AppInfoButton_InstallUpdate")
            {
                // A non-string UserData gives null, which Update ignores as a blank path.
                string filepath = button.UserData as string;
                this.Update(filepath);
            }
            else if (button.Id == "AppInfoButton_IgnoreInstallDownloadedUpdate")
            {
            }
            else if (button.Id == "AppInfoButton_IgnoreUpdate")
            {
            }
            else if (button.Id == "AppInfoButton_OpenLocationSettings")
            {
                Utils.OpenWindowsLocationInfoDialog();
            }
            else if (button.Id == "AppInfoButton_IgnoreLocationSettings")
            {
            }
            else if (button.Id == "AppInfoButton_ForceQuit")
            {
                // All calls are hung up and the warning is replaced by a manual closing banner.
                // After a three-second wait with the wait cursor shown, CloseApp skips the
                // hide-to-tray check.
                _applicationBase.SIPInterface.HangupAllCalls();
                _applicationBaseUI.AppInformationManager.Remove(button.AppInformation, true);
                _applicationBaseUI.AppInformationManager.Add("Closing_App", Localization.GetString("AppInfo_Closing_App"), AppInformationManager.AppInformationType.Warning, null, false, false, AppInformationManager.AppInformationDestructMode.Manual);
                _applicationBaseUI.WaitCursor(true, true);
                await Task.Delay(3000);
                CloseApp();
            }
            else if (button.Id == "AppInfoButton_OpenMicrophoneSettings")
            {
                VariousUtils.OpenWindowsSettings("privacy-microphone");
            }
            else if (button.Id == "AppInfo_Button_LoginQueueAfterForcedQueueLogout")
            {
                var queue = button.UserData as CallCenterQueue;
                if (queue != null)
                {
                    await QUAROZO.Domain.Services.CallCenter.CallCenter.SetQueueStatusAsync(queue.Id, CallCenterAgentStatusType.Active, _applicationBase.ApplicationShutdowncancellationToken);
                }
            }
            else if (button.Id == "AppInfo_Button_IgnoreForcedQueueLogout")
            {
                var queue = button.UserData as CallCenterQueue;
                if (queue != null)
                {
                    if (queue.ForcedLogoutAt != null)
                    {
                        // The forced logout time is saved only when the queue reports one.
                        QUAROZO.Domain.Services.CallCenter.CallCenter.SaveForcedLogout(queue.Id, queue.ForcedLogoutAt);
                    }
                }
            }

            if (removeAppInformation)
            {
                _applicationBaseUI.AppInformationManager.Remove(button.AppInformation, true);
            }
        }

        /// <summary>
        /// A blank path does nothing. Without force, the user must answer Yes. If the updater fails
        /// to start, the app keeps running.
        /// </summary>
        private void Update(string filepath, bool force = false)
        {
            if (!string.IsNullOrWhiteSpace(filepath))
            {
                if (force || System.Windows.MessageBox.Show(Localization.GetString("AutoUpdate_InstallWarning"), Localization.GetString("AutoUpdate_InstallWarning_Title"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    bool ret = Utils.StartUpdater(filepath);
                    if (ret)
                    {
                        CloseApp();
                    }
                }
            }
        }

        private void btnOpenPresencePopup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (presenceMenu.Visibility != Visibility.Visible)
            {
                presenceMenu.LoadPepMessages();
                presenceMenu.OpenMenu();
            }
            else
            {
                presenceMenu.CloseMenu();
            }

            // Marks the preview event handled, so the mouse press does not travel further to the
            // button beneath after the menu has been toggled.
            e.Handled = true;
        }

        private async void OnKeyPress(string text, KeyEventArgs e)
        {
            // While IgnoreKeyPress is set, both text input and key presses are dropped.
            if (_applicationBase.IgnoreKeyPress)
            {
                return;
            }

            // Text events come from Window_PreviewTextInput and key events from
            // Window_PreviewKeyDown. Non-blank text takes priority over the key arguments.
            if (!string.IsNullOrWhiteSpace(text))
            {
                this.HandleTextInput(text);
                return;
            }

            if (e != null)
            {
                await this.HandleKeyPressAsync(e);
            }
        }

        /// <summary>
        /// Does nothing while the dial box has focus, because the box then handles its own input.
        /// During an active call only digits, "#" and "*" are sent as DTMF. Otherwise every
        /// character except "#" is appended; for example, "+" is appended and "#" is dropped.
        /// </summary>
        private void HandleTextInput(string text)
        {
            if (Keyboard.FocusedElement != textBoxMainLine)
            {
                if (_applicationBase.Telephony != null && _applicationBase.Telephony.HasActiveCall())
                {
                    if (text.IsNumeric() || text == "#" || text == "*")
                    {
                        _applicationBase.Telephony.SendDTMF(text);
                    }
                }
                else
                {
                    if (text != "#")
                    {
                        textBoxMainLine.Text += text;
                    }
                }
            }
        }

        private async Task HandleKeyPressAsync(KeyEventArgs e)
        {
            // Return places a call with the dial box text when telephony exists, closing the
            // numpad and clearing the box.
            if (e.Key == Key.Return)
            {
                if (_applicationBase.Telephony != null)
                {
                    this.popupNumpad.IsOpen = false;
                    await _applicationBaseUI.CallService.MakeCallAsync(textBoxMainLine.Text);
                    textBoxMainLine.Text = string.Empty;
                }
            }
            else if (e.Key == Key.Escape)
            {
                // The first Escape closes an open numpad. With the numpad closed, Escape clears
                // the dial box and calls PhoneOff.
                if (this.popupNumpad.IsOpen)
                {
                    this.popupNumpad.IsOpen = false;
                }
                else
                {
                    if (_applicationBase.Telephony != null)
                    {
                        textBoxMainLine.Text = string.Empty;
                        _applicationBase.Telephony.PhoneOff();
                    }
                }
            }
            else if (e.Key == Key.Back)
            {
                // Backspace removes the last character only when the dial box lacks focus and is
                // not empty; a focused box handles its own deletion.
                if (Keyboard.FocusedElement != textBoxMainLine && textBoxMainLine.Text.Length > 0)
                {
                    textBoxMainLine.Text = textBoxMainLine.Text.Substring(0, textBoxMainLine.Text.Length - 1);
                }
            }
        }

        public void OnLogoLoaded(string logoTarget)
        {
            _applicationBaseUI.AppData.LogoTarget = logoTarget;
            _applicationBaseUI.GlobalViewModel.UpdateLogo();
        }

        public void OnMyXmppConnectionStateChanged(bool connected, int reasonCode)
        {
            // The connection flag is not passed on. The marker is refreshed from the current
            // MyJid, so a null JID leaves it unchanged.
            UpdatePresenceMarker(_applicationBase.MyJid, reasonCode);
        }

        private void LogoImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the logo opens the configured URL only when the setting holds non-blank
            // text.
            string url = _applicationBase.Settings.GetStringValue(typeof(SettingLogoUrl));
            if (!string.IsNullOrWhiteSpace(url))
            {
                CommonUtils.OpenURL(url);
            }
        }

        private void btnTest_Click(object sender, AppButtonClickedEventArgs e)
        {
        }

        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse press inside the window stops flashing that a missed call or voicemail
            // started.
            if (_isTaskbarFlashing)
            {
                FlashingTaskbar(false);
            }
        }

        private void btnQuickSettings_MouseEnter(object sender, MouseEventArgs e)
        {
            // SettingsInitialized is raised before the flyout becomes visible.
            _applicationBase.EVENTS.RaiseSettingsInitialized(new EventArgs());
            // The quick settings open over the hover corner and close when the mouse leaves them.
            SettingsFlyout.Visibility = Visibility.Visible;
        }

        private void SettingsFlyout_MouseLeave(object sender, MouseEventArgs e)
        {
            SettingsFlyout.Visibility = Visibility.Collapsed;
        }

        private void OnVolumeChange(string deviceId, float volume, bool muted)
        {
            // The changed device is compared with both the current render and capture devices. A
            // device that matches both runs both checks.
            AudioDevice audioDevice = _applicationBase.AudioDeviceService.GetCurrentRenderDevice();
            if (audioDevice != null && audioDevice.DeviceId == deviceId)
            {
                this.CheckForRenderVolumeLevelWarning(volume, muted);
            }

            audioDevice = _applicationBase.AudioDeviceService.GetCurrentCaptureDevice();
            if (audioDevice != null && audioDevice.DeviceId == deviceId)
            {
                this.CheckForCaptureVolumeLevelWarning(volume, muted);
            }
        }

        private void OnActiveCallsChanged(object sender, AppEvents.ActiveCallsChangedEventArgs e)
        {
            // With no calls left, both volume banners are removed. Otherwise only the render level
            // is checked, using the current render values.
            if (e.Count == 0)
            {
                _applicationBaseUI.AppInformationManager.Remove("LowRenderVolume", false);
                _applicationBaseUI.AppInformationManager.Remove("LowCaptureVolume", false);
                return;
            }

            this.CheckForRenderVolumeLevelWarning(
                _applicationBase.AudioDeviceService.CurrentRenderVolume,
                _applicationBase.AudioDeviceService.CurrentRenderMuted);
        }

        /// <summary>
        /// Only applies during calls when not in CTI mode. Muting shows the muted banner. Otherwise
        /// volume times 100 is compared with the limit (default 10); for example, 0.08 gives 8,
        /// below 10, so the warning appears, while 0.10 gives 10 and removes it.
        /// </summary>
        private void CheckForRenderVolumeLevelWarning(float volume, bool muted)
        {
            if (_applicationBase.Telephony != null && _applicationBase.Telephony.HasCalls() && !_applicationBase.IsCTI)
            {
                if (muted)
                {
                    if (_applicationBaseUI.AppInformationManager.Exists("LowRenderVolume"))
                    {
                        _applicationBaseUI.AppInformationManager.Update("LowRenderVolume", Localization.GetString("AppInfo_VolumeMuted"));
                    }
                    else
                    {
                        _applicationBaseUI.AppInformationManager.Add(
                            "LowRenderVolume",
                            Localization.GetString("AppInfo_VolumeMuted"),
                            AppInformationManager.AppInformationType.Warning,
                            null,
                            true,
                            false,
                            AppInformationManager.AppInformationDestructMode.Manual);
                    }
                }
                else
                {
                    int limit = _applicationBase.Settings.GetIntValue(typeof(SettingWarningLowAudioLevelLimit)) ?? 10;
                    if ((volume * 100) < limit)
                    {
                        string message = Localization.GetString("AppInfo_VolumeLow");
                        message = message.Replace("%d", Convert.ToString(limit));
                        if (_applicationBaseUI.AppInformationManager.Exists("LowRenderVolume"))
                        {
                            _applicationBaseUI.AppInformationManager.Update("LowRenderVolume", message);
                        }
                        else
                        {
                            _applicationBaseUI.AppInformationManager.Add(
                                "LowRenderVolume",
                                message,
                                AppInformationManager.AppInformationType.Warning,
                                null,
                                true,
                                false,
                                AppInformationManager.AppInformationDestructMode.Manual);
                        }
                    }
                    else
                    {
                        _applicationBaseUI.AppInformationManager.Remove("LowRenderVolume", false);
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as the render check, under the "LowCaptureVolume" key and with the microphone
        /// limit setting (default 10).
        /// </summary>
        private void CheckForCaptureVolumeLevelWarning(float volume, bool muted)
        {
            if (_applicationBase.Telephony != null && _applicationBase.Telephony.HasCalls() && !_applicationBase.IsCTI)
            {
                if (muted)
                {
                    if (_applicationBaseUI.AppInformationManager.Exists("LowCaptureVolume"))
                    {
                        _applicationBaseUI.AppInformationManager.Update("LowCaptureVolume", Localization.GetString("AppInfo_CaptureVolumeMuted"));
                    }
                    else
                    {
                        _applicationBaseUI.AppInformationManager.Add(
                            "LowCaptureVolume",
                            Localization.GetString("AppInfo_CaptureVolumeMuted"),
                            AppInformationManager.AppInformationType.Warning,
                            null,
                            true,
                            false,
                            AppInformationManager.AppInformationDestructMode.Manual);
                    }
                }
                else
                {
                    int limit = _applicationBase.Settings.GetIntValue(typeof(SettingWarningLowMicrophoneLevelLimit)) ?? 10;
                    if ((volume * 100) < limit)
                    {
                        string message = Localization.GetString("AppInfo_CaptureVolumeLow");
                        message = message.Replace("%d", Convert.ToString(limit));
                        if (_applicationBaseUI.AppInformationManager.Exists("LowCaptureVolume"))
                        {
                            _applicationBaseUI.AppInformationManager.Update("LowCaptureVolume", message);
                        }
                        else
                        {
                            _applicationBaseUI.AppInformationManager.Add(
                                "LowCaptureVolume",
                                message,
                                AppInformationManager.AppInformationType.Warning,
                                null,
                                true,
                                false,
                                AppInformationManager.AppInformationDestructMode.Manual);
                        }
                    }
                    else
                    {
                        _applicationBaseUI.AppInformationManager.Remove("LowCaptureVolume", false);
                    }
                }
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Each activation brings the splash screen back in front of this window.
            Splasher.BringToFront();
        }

        private void OnOpenChat(object sender, AppEvents.OpenChatEventArgs args)
        {
            // The chat page is opened only when it is not already the current page type.
            if (Switcher.mainWindow.CurrentPageType != System.Type.GetType("WinClient.View.ChatPage"))
            {
                // The lambda is async void, so Invoke returns at its first await. BringToFront may
                // therefore run before Switch has shown the chat page.
                Application.Current.Dispatcher.Invoke(new Action(async () =>
                {
                    Switcher.Switch(await (ChatPage.CreateAsync(_applicationBaseUI, args?.OtherParty) ?? Task.FromResult<ChatPage>(null)));
                }));
                Utilities.BringToFront(Switcher.mainWindow);
            }
        }
    }
}
