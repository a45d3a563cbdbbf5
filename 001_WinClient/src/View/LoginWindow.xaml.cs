/*
 * Runs the sign-in window. Credentials come from typed input, a saved profile or quick-login data,
 * and each source is turned into a LoginProfile and passed to the connection manager's LoginAsync.
 * On success the window hides, opens MainWindow, runs the post-login and startup tasks, then
 * closes itself without ending the application. Closing it any other way raises the shutdown event
 * and exits. Quick-login data arrives either through the constructor or later through the
 * QuickLogin event. Both paths go through HandleQuickLogin, whose QuickLoginService state
 * DoQuickLoginIfAvailableAsync reads and resets.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Rest;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using WinClient.Business;
using WinClient.Model;
using WinClient.Tools;
using WinClient.View.Dialogs;
using WinClient.ViewModel;
using static QUAROZO.Domain.Models.Others.AppEvents;

namespace WinClient.View
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public LoginViewModel ViewModel { get; set; }
        /// <summary>
        /// UI-side application object passed in by the caller; the non-UI counterpart below is the
        /// shared singleton that owns events and the connection manager.
        /// </summary>
        private readonly ApplicationBase _applicationBaseUI;
        private readonly ApplicationBaseX _applicationBase;
        /// <summary>
        /// Decides whether closing this window ends the application; only a successful login clears
        /// it, just before the window closes itself.
        /// </summary>
        private bool _cleanupOnClose = true;
        /// <summary>
        /// Quick-login data given on the command line; it is cleared once handled so it is
        /// processed a single time.
        /// </summary>
        private string _quickLoginData;

        public LoginWindow(ApplicationBase applicationBase, string quickLoginData = "")
        {
            _applicationBaseUI = applicationBase;
            // The constructor subscribes to these events; Window_Unloaded removes them again.
            _applicationBase = ApplicationBaseX.Instance();
            _quickLoginData = quickLoginData;

            ViewModel = new LoginViewModel(_applicationBaseUI);
            _applicationBase.EVENTS.LoginFailed += OnLoginFailed;
            _applicationBase.EVENTS.QuickLogin += OnQuickLogin;

            InitializeComponent();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches the handlers added in the constructor so later events do not reach a window
            // that is gone.
            _applicationBase.EVENTS.LoginFailed -= OnLoginFailed;
            _applicationBase.EVENTS.QuickLogin -= OnQuickLogin;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _applicationBaseUI.CurrentWindow = this;
            Splasher.CloseSplash();
            Utilities.BringToFront(this);

            // handle quicklogin, commandline has precedence
            if (!string.IsNullOrEmpty(_quickLoginData))
            {
                // Deferred through the dispatcher so the confirmation dialog opens after Loaded
                // has finished. Without command-line data, any quick-login state already held by
                // QuickLoginService is tried directly.
                Dispatcher.BeginInvoke(new Action(() => { HandleQuickLogin(_quickLoginData); }), Array.Empty<object>());
            }
            else
            {
                await DoQuickLoginIfAvailableAsync();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // True for Cancel, Escape and the window's own close button, so any of them shuts the
            // application down. False only after a successful login has handed over to MainWindow.
            if (_cleanupOnClose)
            {
                _applicationBase.EVENTS.RaiseApplicationShutdown(new EventArgs());
                _applicationBase.Exit(true);
            }

            base.OnClosing(e);
        }

        private void OnQuickLogin(string data)
        {
            // The event may be raised from outside the UI flow, so handling is queued onto this
            // window's dispatcher before any dialog is shown.
            Dispatcher.BeginInvoke(new Action(() => { HandleQuickLogin(data); }), Array.Empty<object>());
        }

        public async void HandleQuickLogin(string data)
        {
            // Clears the command-line copy first, so the same data is not handled twice.
            _quickLoginData = string.Empty;
            QuickLoginService.HandleQuickLoginUrl(data);
            // In the message template, %t is replaced with the alias and %s with the server URL
            // that QuickLoginService parsed from the data.
            var message = Localization.GetString("Message_QuickLogin_ReceivedNotYetLoggedIn")
                .Replace("%t", QuickLoginService.Alias)
                .Replace("%s", QuickLoginService.Url);
            var mvm = new MessageView(Localization.GetString("Message_QuickLogin_Header"), message, true) { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            var result = mvm.ShowDialog();

            // Anything but an explicit confirmation, including closing the dialog, discards the
            // parsed quick-login state.
            if (result != true)
            {
                QuickLoginService.Reset();
                return;
            }

            await DoQuickLoginIfAvailableAsync();
        }

        private async Task DoQuickLoginIfAvailableAsync()
        {
            // Requires URL, alias and login code all to be non-blank; otherwise nothing happens
            // and no message is shown.
            if (!string.IsNullOrWhiteSpace(QuickLoginService.Url) && !string.IsNullOrWhiteSpace(QuickLoginService.Alias) && !string.IsNullOrWhiteSpace(QuickLoginService.LoginCode))
            {
                var quickLoginResult = await QuickLoginService.GetQuickLoginRefreshTokenAsync(QuickLoginService.Url, QuickLoginService.LoginCode);
                // A null result leaves QuickLoginService untouched and shows nothing.
                if (quickLoginResult != null)
                {
                    var resultMessage = string.Empty;
                    switch (quickLoginResult.Status)
                    {
                        case QuickLoginResultStateType.TimeExpired:
                            resultMessage = Localization.GetString("Message_QuickLogin_Error_TimeExpired");
                            break;
                        case QuickLoginResultStateType.UsageCounterExceeded:
                            resultMessage = Localization.GetString("Message_QuickLogin_Error_UsageCounterExceeded");
                            break;
                        case QuickLoginResultStateType.Failed:
                            resultMessage = Localization.GetString("Message_QuickLogin_Error_Failed");
                            break;
                        case QuickLoginResultStateType.Unknown:
                            resultMessage = Localization.GetString("Message_QuickLogin_Error_Unknown");
                            break;
                        case QuickLoginResultStateType.Invalidated:
                            resultMessage = Localization.GetString("Message_QuickLogin_Error_Invalidated");
                            break;
                        // Only the Valid case logs in, and it leaves resultMessage empty, so no
                        // dialog follows a successful quick login.
                        case QuickLoginResultStateType.Valid:

                            // The profile carries the tokens from the quick-login result instead
                            // of a password. The alias becomes the login name, while the returned
                            // username is used for the display name and Username.
                            var loginProfile = new LoginProfile
                            {
                                Name = LoginProfile.BuildName(QuickLoginService.Url, quickLoginResult.Username),
                                RefreshToken = quickLoginResult.RefreshToken,
                                AccessToken = quickLoginResult.AccessToken,
                                Username = quickLoginResult.Username,
                                LoginUsername = QuickLoginService.Alias,
                                Server = QuickLoginService.Url,
                                DeviceId = Utils.GetDeviceId(),
                                Password = string.Empty,
                                SavePassword = false
                            };

                            await Login(loginProfile);
                            break;
                    }

                    // Reset runs for every non-null outcome, after Login has finished in the Valid
                    // case.
                    QuickLoginService.Reset();
                    if (!string.IsNullOrEmpty(resultMessage))
                    {
                        var mvm = new MessageView(Localization.GetString("Message_QuickLogin_Header"), resultMessage) { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                        var _ = mvm.ShowDialog();
                    }
                }
            }
        }

        private void OnLoginFailed(object sender, LoginFailedEventArgs e)
        {
            // Shows the failure text and re-enables the buttons that ButtonSubmit_Click disabled.
            ViewModel.Error = Utilities.BuildLoginFailedMessage(e.Message, e.StatusCode);
            EnableButtons(true);
        }

        private void HandleKeyPress(Key key)
        {
            if (key == Key.Escape)
            {
                Cancel();
            }
        }

        private async Task Login()
        {
            _applicationBaseUI.AppInformationManager.RemoveAll();

            // Server, Username and Password are null until something is typed; the empty check
            // below reports them.
            ViewModel.Server = ViewModel.Server?.Trim();
            // Trimming happens here as well as on LostFocus, because the button can be pressed
            // while a box still has focus.
            ViewModel.Username = ViewModel.Username?.Trim();
            ViewModel.Password = ViewModel.Password?.Trim();
            ViewModel.Error = string.Empty;

            // While a pseudo password is shown, the box does not hold the real value, so the
            // password saved with the selected profile is used instead.
            var password = ViewModel.IsShowPseudoPassword ? ViewModel.SavedPassword : ViewModel.Password;

            // Stored tokens are reused only when both server and username still match the selected
            // profile. For example, selecting a profile for server A and user bob, then changing
            // the name to alice, sends empty tokens, so a password is needed.
            var loginProfile = new LoginProfile
            {
                Name = LoginProfile.BuildName(ViewModel.Server, ViewModel.Username),
                Server = ViewModel.Server,
                Username = ViewModel.Username,
                LoginUsername = ViewModel.Username,
                Password = password,
                DeviceId = Utils.GetDeviceId(),
                RefreshToken = ViewModel.Server == ViewModel.CurrentLoginProfile?.Server && ViewModel.Username == ViewModel.CurrentLoginProfile?.LoginUsername ? ViewModel.CurrentLoginProfile.RefreshToken : string.Empty,
                AccessToken = ViewModel.Server == ViewModel.CurrentLoginProfile?.Server && ViewModel.Username == ViewModel.CurrentLoginProfile?.LoginUsername ? ViewModel.CurrentLoginProfile.AccessToken : string.Empty,
                SavePassword = ViewModel.IsSavePassword,
                UseHttpProxy = ViewModel.UseHttpProxy,
                HttpProxyAddress = ViewModel.HttpProxyAddress,
                HttpProxyPort = ViewModel.HttpProxyPort,
                HttpProxyUsername = ViewModel.HttpProxyUsername,
                HttpProxyPassword = ViewModel.HttpProxyPassword
            };

            await Login(loginProfile);
        }

        private async Task Login(LoginProfile loginProfile)
        {
            // Server and login name are always required. An empty password is accepted only if
            // saving the password is ticked or a refresh token is present.
            if
            (
                string.IsNullOrWhiteSpace(loginProfile.Server) ||
                string.IsNullOrWhiteSpace(loginProfile.LoginUsername) ||
                (string.IsNullOrWhiteSpace(loginProfile.Password) && !ViewModel.IsSavePassword && string.IsNullOrWhiteSpace(loginProfile.RefreshToken))
            )
            {
                ViewModel.Error = Localization.GetString("Login_Error_Missing_Credentials");
                EnableButtons(true);
                return;
            }

            // Created unsignalled and manual-reset only if none exists yet, so an existing handle
            // is kept across repeated attempts.
            _applicationBase.WebserviceLoginWaitHandle ??= new EventWaitHandle(false, EventResetMode.ManualReset);

            var authInfo = await _applicationBase.ConnectionManager.LoginAsync(loginProfile);

            // With a null result the window stays open and the buttons are not touched here.
            if (authInfo != null)
            {
                // The main window is registered as the application's main window and shown before
                // the post-login and startup tasks run. The flag is cleared last, so the final
                // Close does not trigger the shutdown in OnClosing.
                Hide();

                _applicationBaseUI.Init();

                MainWindow mainWindow = new(_applicationBaseUI);

                Application.Current.MainWindow = mainWindow;

                mainWindow.Show();

                await Startup.DoPostLoginTasksAsync(_applicationBase, loginProfile);

                await Startup.DoStartupTasksAsync(_applicationBase, _applicationBaseUI, loginProfile, authInfo);

                _cleanupOnClose = false;
                Close();
            }
        }

        private void Cancel()
        {
            // Close goes through OnClosing with the cleanup flag still set, so cancelling exits
            // the application.
            Hide();
            Close();
        }

        private void ButtonSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Buttons are disabled before the login starts to stop a second submit. The task is
            // discarded, and the handler returns while the login continues.
            EnableButtons(false);
            _ = Login();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            EnableButtons(false);
            Cancel();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            HandleKeyPress(e.Key);
        }

        private void textBoxServer_LostFocus(object sender, RoutedEventArgs e)
        {
            textBoxServer.Text = textBoxServer.Text.Trim();
        }

        private void textBoxUsername_LostFocus(object sender, RoutedEventArgs e)
        {
            textBoxUsername.Text = textBoxUsername.Text.Trim();
        }

        private void textBoxProxyServer_LostFocus(object sender, RoutedEventArgs e)
        {
            textBoxProxyServer.Text = textBoxProxyServer.Text.Trim();
        }

        private void textBoxProxyPort_LostFocus(object sender, RoutedEventArgs e)
        {
            textBoxProxyPort.Text = textBoxProxyPort.Text.Trim();
        }

        private void textBoxProxyUsername_LostFocus(object sender, RoutedEventArgs e)
        {
            textBoxProxyUsername.Text = textBoxProxyUsername.Text.Trim();
        }

        private void ComboBoxLoginProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection is ignored, so the fields keep their current values.
            var loginProfile = (LoginProfile)ComboBoxLoginProfiles.SelectedItem;

            if (loginProfile is not null)
            {
                ViewModel.CurrentLoginProfile = loginProfile;
                ViewModel.Server = loginProfile.Server;
                ViewModel.Username = loginProfile.LoginUsername;
                // The saved password is copied only when the profile stored one; otherwise
                // SavedPassword is emptied.
                ViewModel.SavedPassword = loginProfile.SavePassword ? loginProfile.Password : string.Empty;
                ViewModel.IsSavePassword = loginProfile.SavePassword;
                ViewModel.UseHttpProxy = loginProfile.UseHttpProxy;
                ViewModel.HttpProxyAddress = loginProfile.HttpProxyAddress;
                ViewModel.HttpProxyPort = loginProfile.HttpProxyPort;
                ViewModel.HttpProxyUsername = loginProfile.HttpProxyUsername;
                ViewModel.HttpProxyPassword = loginProfile.HttpProxyPassword;
            }
        }

        private void ButtonDeleteLoginProfile_Click(object sender, Model.Events.AppButtonClickedEventArgs e)
        {
            if (ComboBoxLoginProfiles.SelectedItem is not null)
            {
                var loginProfile = (LoginProfile)ComboBoxLoginProfiles.SelectedItem;

                // Deletion needs an explicit confirmation; closing the dialog counts as declining.
                var deleteProfile = new MessageView(Localization.GetString("Login_ConfirmDeleteLoginProfile"), loginProfile.LoginProfileInfo, true) { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                var result = deleteProfile.ShowDialog();

                if (result != true)
                {
                    return;
                }

                ViewModel.DeleteLoginProfile(loginProfile);
            }
        }

        private void EnableButtons(bool enable)
        {
            // Queued onto the dispatcher so callers on any thread can toggle the buttons.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ButtonSubmit.IsEnabled = enable;
                ButtonCancel.IsEnabled = enable;
            }), Array.Empty<object>());
        }
    }
}
