/*
 * A taskbar notifier window that lists notifications through its NotifierViewModel. Adding an item
 * shows the window. A removal hides the window when the view model's removal call returns true.
 * Text and key input typed into the window are forwarded as key-press events through the
 * application's EVENTS. When the remember-position setting is on, the window's position is saved
 * once the window has been activated.
 */
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Settings;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using WinClient.Model;
using WinClient.Model.Events;
using WinClient.Model.Notifier;
using WinClient.ViewModel;

namespace WinClient.View.Notifier
{
    public partial class NotifierWindow : TaskbarNotifier
    {
        /// <summary>
        /// The logger is keyed on this class, found through reflection on the current method.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public NotifierViewModel ViewModel { get; set; }

        /// <summary>Konstruktor</summary>
        /// <param name="applicationBase">Zeiger auf die Anwendungsbasis</param>
        public NotifierWindow(ApplicationBase applicationBase)
        {
            // Assigned before InitializeComponent, so GlobalViewModel already returns a value
            // while the XAML loads.
            _applicationBaseUI = applicationBase;
            ViewModel = new NotifierViewModel(applicationBase);
            
            InitializeComponent();
        }

        /// <summary>GlobalViewModel</summary>
        public GlobalViewModel GlobalViewModel 
        {
            get { return _applicationBaseUI.GlobalViewModel; }
        }

        public void AddNotification(NotificationRequestInfo notificationInfo)
        {
            log.DebugEx(1, "Insert notification");
            ViewModel.AddItem(notificationInfo);
            // Notify runs after the item is in the view model, so the shown window includes it.
            Notify();
        }

        public void RemoveNotification(Object notificationInfo)
        {
            log.DebugEx(1, "Remove notification");
            // The window is hidden only when RemoveItem reports true. Otherwise it stays as it is.
            if (ViewModel.RemoveItem(notificationInfo))
            {
                ForceHidden();
            }
        }

        public void RemoveNotificationsByType(Type type)
        {
            log.DebugEx(1, "Remove notifications by type");
            if (ViewModel.RemoveItemsByType(type))
            {
                ForceHidden();
            }
        }

        public void UpdateNotification(NotificationRequestInfo notificationInfo)
        {
            log.DebugEx(1, "Update notification");
            ViewModel.UpdateItem(notificationInfo);
        }

        public void Update()
        {
            log.DebugEx(1, "");
            ViewModel.Update();
        }

        private void HideButton_Click(object sender, EventArgs e)
        {
            ForceHidden();
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Notifier_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Text))
            {
                return;
            }

            // Only a first character that is a letter or digit, or the exact texts "*", "+" and
            // "#", pass. For example "5" passes and "-" returns here.
            if (!char.IsLetterOrDigit(e.Text[0]) && e.Text != "*" && e.Text != "+" && e.Text != "#")
            {
                return;
            }

            // A multi-character composition such as "ab" passes the filter above but is dropped
            // here. Only single characters are raised.
            if (e.Text.Length == 1)
            {
                _applicationBase.EVENTS.RaiseKeyPress(e.Text, null);
            }
        }

        private void Notifier_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every key down is raised with empty text and its KeyEventArgs. WPF raises
            // PreviewKeyDown before PreviewTextInput, so listeners see the key first.
            _applicationBase.EVENTS.RaiseKeyPress(string.Empty, e);
        }

        private void btnMicrophone_Click(object sender, AppButtonClickedEventArgs e)
        {
            // The toggle returns the new mute state, which is stored on the application.
            _applicationBase.IsMicroMuted = _applicationBase.AudioDeviceService.ToggleMicrophoneMute();
        }

        /// <summary>
        /// Stays false until the first activation, so moves made before then are not saved.
        /// </summary>
        private bool _windowLoaded = false;

        private void Notifier_Activated(object sender, EventArgs e)
        {
            _windowLoaded = true;
        }

        private void Notifier_LocationChanged(object sender, EventArgs e)
        {
            // The value is compared with true, so any other result skips saving.
            if (!_windowLoaded || _applicationBase.Settings.GetBoolValue(typeof(SettingRememberPosition)) != true)
                return;

            // Left and Top are truncated to int before storing.
            _applicationBase.Settings.SetValue(typeof(SettingCallinfoWindowpositionLeft), (int)Left);
            _applicationBase.Settings.SetValue(typeof(SettingCallinfoWindowpositionTop), (int)Top);
        }
    }
}
