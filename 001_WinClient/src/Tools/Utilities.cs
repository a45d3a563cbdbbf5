using Microsoft.Win32;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using WinClient.Model;

namespace WinClient.Tools
{
    /// <summary>
    /// Window, visual tree and start-up helpers of the client.
    /// </summary>
    public static class Utilities
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string MicrophoneConsentKey = @"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\microphone";

        /// <summary>
        /// Shows the window (also from the tray or minimized) and puts it in front. May be called
        /// from any thread; a null window is ignored.
        /// </summary>
        public static void BringToFront(Window window)
        {
            if (window == null)
            {
                return;
            }

            window.Dispatcher.Invoke(() =>
            {
                if (!window.IsVisible)
                {
                    window.Show();
                }
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
                window.Activate();
                // Toggling Topmost lifts the window above others where Activate alone does not.
                window.Topmost = true;
                window.Topmost = false;
                window.Focus();
            });
        }

        /// <summary>
        /// The nearest ancestor of the given type in the visual tree, or null.
        /// </summary>
        public static T FindParentOfType<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && parent is not T)
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// The first descendant of the given type (depth first), or null.
        /// </summary>
        public static T GetChildOfType<T>(DependencyObject parent) where T : DependencyObject
        {
            return FindChild<T>(parent, null);
        }

        /// <summary>
        /// The first descendant of the given type with the given name (any name when null), or
        /// null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found && (childName == null || (child as FrameworkElement)?.Name == childName))
                {
                    return found;
                }

                T result = FindChild<T>(child, childName);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Warns with a button to Windows' privacy settings when Windows denies the microphone to
        /// desktop apps; the warning goes when access is allowed again. In CTI mode the desk phone
        /// takes the audio, so nothing is checked.
        /// </summary>
        public static void CheckMicrophoneAccessibility(ApplicationBaseX applicationBase, ApplicationBase applicationBaseUI, string deviceName)
        {
            const string id = "MicrophoneAccessDenied";
            if (applicationBase.IsCTI || !IsMicrophoneAccessDenied())
            {
                applicationBaseUI.AppInformationManager.Remove(id, false);
                return;
            }

            log.Warn($"Microphone access is denied by the Windows privacy settings (capture device: {deviceName})");
            var buttons = new List<AppInformationButton>()
            {
                new AppInformationButton()
                {
                    Id = "AppInfoButton_OpenMicrophoneSettings",
                    Text = Localization.GetString("AppInfo_Button_OpenMicrophoneSettings"),
                }
            };
            applicationBaseUI.AppInformationManager.Add(id, Localization.GetString("AppInfo_MicrophoneAccessDenied"), AppInformationManager.AppInformationType.Warning, buttons, true, false, AppInformationManager.AppInformationDestructMode.Manual);
        }

        private static bool IsMicrophoneAccessDenied()
        {
            return IsConsentDenied(MicrophoneConsentKey) || IsConsentDenied(MicrophoneConsentKey + @"\NonPackaged");
        }

        private static bool IsConsentDenied(string keyPath)
        {
            try
            {
                using RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath);
                return string.Equals(key?.GetValue("Value") as string, "Deny", StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                log.Error("Unable reading the microphone privacy setting", ex);
                return false;
            }
        }

        /// <summary>
        /// The text shown in the login window: the general failure text (its %error placeholder
        /// filled with the code), then the handler's message when it says more.
        /// </summary>
        public static string BuildLoginFailedMessage(string message, WebserviceCallErrorCode code)
        {
            string text = Localization.GetString("Login_Failed").Replace("%error", Convert.ToString(code));
            if (!string.IsNullOrWhiteSpace(message) && message != text)
            {
                text += Environment.NewLine + message;
            }
            return text;
        }
    }
}
