/*
 * Hosts the settings screen and switches its visible section. CreateAsync is the only way to build
 * the page: it records a tracking event, then InitializeAsync wires the page to the shared
 * application objects and creates its view model before the XAML is built. Each category button
 * handler sets AktuelleAnsicht on the view model to pick the section shown. Loaded and Unloaded
 * act as a pair around the page's lifetime: Loaded sets IgnoreKeyPress on the shared
 * ApplicationBaseX instance to true, and Unloaded sets it back to false.
 */
using System.Windows;
using System.Windows.Controls;
using WinClient.Model;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Utilities;
using QUAROZO.Domain.Services.Logging;
using static WinClient.Tools.SettingTypes;
using WinClient.Model.Events;
using WinClient.ViewModel;
using WinClient.UserControls;

namespace WinClient.View
{
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage : UserControl
    {
        public SettingsViewModel ViewModel { get; set; }
        /// <summary>
        /// Reads through _applicationBaseUI, so it can only be used once InitializeAsync has stored
        /// that reference; before that the field is null.
        /// </summary>
        public GlobalViewModel GlobalViewModel
        {
            get { return _applicationBaseUI.GlobalViewModel; }
        }


        #region Privates

        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ApplicationBase _applicationBaseUI = null;
        private ApplicationBaseX _applicationBase = null;
        #endregion

        #region constructor and destructor
        /// <summary>
        /// Entry point for building the page, because the constructor leaves the application
        /// references and ViewModel unset.
        /// </summary>
        public static async Task<SettingsPage> CreateAsync(ApplicationBase applicationBase)
        {
            AppCenterHelper.TrackEvent("OpenPageSettings");
            SettingsPage page = new();
            return await page.InitializeAsync(applicationBase);
        }

        /// <summary>
        /// ViewModel is assigned before InitializeComponent, so the view model already exists while
        /// the XAML-defined controls are created. Task.FromResult makes the returned task complete
        /// at once; the method does no asynchronous work of its own.
        /// </summary>
        private async Task<SettingsPage> InitializeAsync(ApplicationBase applicationBase)
        {
            _applicationBaseUI = applicationBase;
            _applicationBase = ApplicationBaseX.Instance();
            ViewModel = SettingsViewModel.Create(_applicationBaseUI);
            InitializeComponent();
            return await Task.FromResult(this);
        }

        /// <summary>
        /// Undoes the key suppression set in UserControl_Loaded, so key presses reach the rest of
        /// the application again once the page leaves the tree.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _applicationBase.IgnoreKeyPress = false;
        }
        #endregion


        #region  CategoryButtons

        private void btnAllgemein_Click(object sender, AppButtonClickedEventArgs e)
        {
            ViewModel.AktuelleAnsicht = SettingPageType.Common;
        }
        private void btnGeräte_Click(object sender, AppButtonClickedEventArgs e)
        {
            ViewModel.AktuelleAnsicht = SettingPageType.Devices;
        }
        /// <summary>
        /// Device info is awaited before the view switches, so the messaging section appears only
        /// after LoadDeviceInfo has finished. If that call throws, the exception surfaces in this
        /// async void handler and the view stays where it was.
        /// </summary>
        private async void btnMessaging_Click(object sender, AppButtonClickedEventArgs e)
        {
            await ViewModel.Messaging.LoadDeviceInfo();
            ViewModel.AktuelleAnsicht = SettingPageType.Messaging;
        }
        private void btnAudio_Click(object sender, AppButtonClickedEventArgs e)
        {
            ViewModel.AktuelleAnsicht = SettingPageType.Audio;
        }
        private void btnContacts_Click(object sender, AppButtonClickedEventArgs e)
        {
            ViewModel.AktuelleAnsicht = SettingPageType.Contacts;
        }
        private void btnHotKeys_Click(object sender, AppButtonClickedEventArgs e)
        {
            ViewModel.AktuelleAnsicht = SettingPageType.HotKeys;
        }
        private void btnAppsAndDevices_Click(object sender, AppButtonClickedEventArgs e)
        {
            ViewModel.AktuelleAnsicht = SettingPageType.AppsAndDevices;
        }
        private void btnConnectors_Click(object sender, AppButtonClickedEventArgs e)
        {
            ViewModel.AktuelleAnsicht = SettingPageType.Connectors;
        }
        private void btnDatev_Click(object sender, AppButtonClickedEventArgs e)
        {
            ViewModel.AktuelleAnsicht = SettingPageType.Datev;
        }
        private void btnInfo_Click(object sender, AppButtonClickedEventArgs e)
        {
            ViewModel.AktuelleAnsicht = SettingPageType.Info;
        }
        private void btnNotification_Click(object sender, AppButtonClickedEventArgs e)
        {
            ViewModel.AktuelleAnsicht = SettingPageType.Notification;
        }
        private void btnTelephony_Click(object sender, AppButtonClickedEventArgs e)
        {
            ViewModel.AktuelleAnsicht = SettingPageType.Telephony;
        }
        private void btnCallCenter_Click(object sender, AppButtonClickedEventArgs e)
        {
            ViewModel.AktuelleAnsicht = SettingPageType.CallCenter;
        }
        private void btnRedirections_Click(object sender, AppButtonClickedEventArgs e)
        {
            ViewModel.AktuelleAnsicht = SettingPageType.Redirections;
        }
        private void btnNetwork_Click(object sender, AppButtonClickedEventArgs e)
        {
            ViewModel.AktuelleAnsicht = SettingPageType.Network;
        }
        #endregion

        /// <summary>
        /// Sets IgnoreKeyPress to true while the page is shown and marks the settings button as
        /// active when a main button bar exists. UserControl_Unloaded resets the flag.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //suppress key press
            _applicationBase.IgnoreKeyPress = true;
            if (this._applicationBaseUI.MainButtonBar is not null)
                _applicationBaseUI.MainButtonBar.ActiveButton = UserControls.ActiveButtonType.Einstellungen;
        }
    }
}
