/*
 * A compact call-center widget that shares its CallCenterViewModel with the full call-center page
 * through the UI application object's ViewModelCache, keyed by the view model's full type name, so
 * both views show the same data. Its buttons change the agent's status by calling the static
 * CallCenter.SetQueueStatusAsync without awaiting it. Global buttons pass 0 as the queue id, and
 * per-queue buttons pass the Id of the CallCenterQueue held in the button's Tag. Background
 * polling of call-center data starts when the control loads. It stops when the control unloads or
 * its close button is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using WinClient.View.Dialogs.CallCenter;
using WinClient.ViewModel;
using QUAROZO.Domain.Models.CallCenter;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.CallCenter;
using System.Reflection;
using QUAROZO.Domain.Services.Logging;
using WinClient.Model.Events;
using WinClient.Helper.Extensions;
using WinClient.UserControls;

namespace WinClient.View
{
    /// <summary>
    /// Interaction logic for CallCenterMini.xaml
    /// </summary>
    public partial class CallCenterMini : UserControl
    {
        /// <summary>
        /// UI-side application object; supplies the view-model cache and the GlobalViewModel that
        /// controls this widget's visibility.
        /// </summary>
        private readonly WinClient.Model.ApplicationBase _applicationBaseUI;
        /// <summary>
        /// Singleton that holds the CallCenter service and the shutdown cancellation token passed
        /// to every status call.
        /// </summary>
        private readonly ApplicationBaseX _applicationBase;

        public CallCenterMini(WinClient.Model.ApplicationBase applicationBase)
        {
            this._applicationBaseUI = applicationBase;
            this._applicationBase = ApplicationBaseX.Instance();

            // CallCenterPage uses the same key, so whichever view is built first creates the view
            // model and the other reuses it.
            string key = typeof(CallCenterViewModel).FullName;
            if (_applicationBaseUI.ViewModelCache.TryGetValue(key, out object viewModelObj))
            {
                ViewModel = (CallCenterViewModel)viewModelObj;
            }
            else
            {
                ViewModel = new CallCenterViewModel(_applicationBase);
                // Add is reached only after TryGetValue has failed, so the key is not yet present
                // and Add does not throw for a duplicate key.
                _applicationBaseUI.ViewModelCache.Add(key, ViewModel);
            }

            // ViewModel is assigned before InitializeComponent because it is an auto-property that
            // raises no change notification for bindings created during that call.
            InitializeComponent();
        }

        public CallCenterViewModel ViewModel { get; set; }

        /// <summary>
        /// Read through to the shared application object on every access, so it always reflects the
        /// current global state rather than a copy.
        /// </summary>
        public GlobalViewModel GlobalViewModel
        {
            get { return _applicationBaseUI.GlobalViewModel; }
            private set { }
        }

        #region Event handler
        /// <summary>
        /// The returned task is discarded, so the click handler returns at once and nothing here
        /// observes whether the status change succeeded or threw.
        /// </summary>
        private void btnLogin_Click(object sender, AppButtonClickedEventArgs e)
        {
            _=CallCenter.SetQueueStatusAsync(0, CallCenterAgentStatusType.Active, _applicationBase.ApplicationShutdowncancellationToken);
        }

        private void btnLogout_Click(object sender, AppButtonClickedEventArgs e)
        {
            _ = CallCenter.SetQueueStatusAsync(0, CallCenterAgentStatusType.Offline, _applicationBase.ApplicationShutdowncancellationToken);
        }

        private void btnPause_Click(object sender, AppButtonClickedEventArgs e)
        {
            _ = CallCenter.SetQueueStatusAsync(0, CallCenterAgentStatusType.Paused, _applicationBase.ApplicationShutdowncancellationToken);
        }

        private void btnUnpause_Click(object sender, AppButtonClickedEventArgs e)
        {
            _ = CallCenter.SetQueueStatusAsync(0, CallCenterAgentStatusType.Unpause, _applicationBase.ApplicationShutdowncancellationToken);
        }

        private void btnRework_Click(object sender, AppButtonClickedEventArgs e)
        {
            _ = CallCenter.SetQueueStatusAsync(0, CallCenterAgentStatusType.Reworking, _applicationBase.ApplicationShutdowncancellationToken);
        }


        private void btnQueueLogin_Click(object sender, AppButtonClickedEventArgs e)
        {
            // A sender that is not an SVGButton is ignored, but the Tag must hold a
            // CallCenterQueue, or the cast throws InvalidCastException.
            SVGButton btn = sender as SVGButton;
            if (btn != null)
            {
                _ = CallCenter.SetQueueStatusAsync(((CallCenterQueue)btn.Tag).Id, CallCenterAgentStatusType.Active, _applicationBase.ApplicationShutdowncancellationToken);
            }
        }

        private void btnQueueLogout_Click(object sender, AppButtonClickedEventArgs e)
        {
            SVGButton btn = sender as SVGButton;
            if (btn != null)
            {
                _ = CallCenter.SetQueueStatusAsync(((CallCenterQueue)btn.Tag).Id, CallCenterAgentStatusType.Offline, _applicationBase.ApplicationShutdowncancellationToken);
            }
        }

        private void btnQueuePause_Click(object sender, AppButtonClickedEventArgs e)
        {
            SVGButton btn = sender as SVGButton;
            if (btn != null)
            {
                _ = CallCenter.SetQueueStatusAsync(((CallCenterQueue)btn.Tag).Id, CallCenterAgentStatusType.Paused, _applicationBase.ApplicationShutdowncancellationToken);
            }
        }

        private void btnQueueUnpause_Click(object sender, AppButtonClickedEventArgs e)
        {
            SVGButton btn = sender as SVGButton;
            if (btn != null)
            {
                _ = CallCenter.SetQueueStatusAsync(((CallCenterQueue)btn.Tag).Id, CallCenterAgentStatusType.Unpause, _applicationBase.ApplicationShutdowncancellationToken);
            }
        }

        private void btnQueueRework_Click(object sender, AppButtonClickedEventArgs e)
        {
            SVGButton btn = sender as SVGButton;
            if (btn != null)
            {
                _ = CallCenter.SetQueueStatusAsync(((CallCenterQueue)btn.Tag).Id, CallCenterAgentStatusType.Reworking, _applicationBase.ApplicationShutdowncancellationToken);
            }
        }

        // Close the mini widget — stops polling and hides it
        private void btnCallCenterClose_Click(object sender, AppButtonClickedEventArgs e)
        {
            // When CallCenter is null the click does nothing, and the widget stays visible.
            if (_applicationBase.CallCenter != null)
            {
                _applicationBase.CallCenter.StopPolling();
                // Clearing this global flag is what hides the widget, since its visibility is
                // bound through GlobalViewModel rather than set on the control.
                _applicationBaseUI.GlobalViewModel.CallCenterMiniVisible = false;
            }
        }

        /// <summary>
        /// Loaded and Unloaded are paired, so polling runs only while the widget is in the visual
        /// tree. Both skip the work when CallCenter is null.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_applicationBase.CallCenter != null)
            {
                _applicationBase.CallCenter.StartPolling();
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_applicationBase.CallCenter != null)
            {
                _applicationBase.CallCenter.StopPolling();
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Static logger keyed by the declaring type, which is found by reflection when the class
        /// is first initialized.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
