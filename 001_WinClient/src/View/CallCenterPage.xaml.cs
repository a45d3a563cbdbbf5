/*
 * The full call-center page, built only through the async factory CreateAsync, which returns the
 * instance from PageCache when one exists and otherwise initializes and caches a new one.
 * InitializeAsync shares the CallCenterViewModel with the mini widget through the same
 * ViewModelCache key. It also hides the widget while this page is shown. On reopening a cached
 * page, Loaded awaits one data poll before restarting periodic polling, and Unloaded stops
 * polling. The status buttons mirror the widget's. Call-history rows open a callback dialog,
 * scrolling near the bottom loads the next page of history, and the mini button shows the widget
 * and navigates to the phone page.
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
using System;
using WinClient.Model.Events;
using System.Threading.Tasks;
using WinClient.Helper.Extensions;
using WinClient.UserControls;

namespace WinClient.View
{
    /// <summary>
    /// Interaction logic for CallCenterPage.xaml
    /// </summary>
    public partial class CallCenterPage : UserControl
    {
        /// <summary>
        /// Not readonly because the fields are assigned in InitializeAsync after the parameterless
        /// constructor has run.
        /// </summary>
        private WinClient.Model.ApplicationBase _applicationBaseUI;
        private ApplicationBaseX _applicationBase;

        /// <summary>
        /// Leaves both fields null. GlobalViewModel and every handler depend on InitializeAsync
        /// having run, so instances come from CreateAsync.
        /// </summary>
        public CallCenterPage()
        {
        }

        public static async Task<CallCenterPage> CreateAsync(WinClient.Model.ApplicationBase applicationBase)
        {
            string key = typeof(CallCenterPage).FullName;
            // On a cache hit the page is reused without re-initializing. The mini widget is
            // hidden, and the first-opening flag is cleared so the next Loaded refreshes data
            // first.
            if (applicationBase.PageCache.TryGetValue(key, out object pageObj))
            {
                var page = (CallCenterPage)pageObj;
                page.GlobalViewModel.CallCenterMiniVisible = false;
                page._isFirstTimeOpening = false;
                return page;
            }
            else
            {
                // Cached only once initialization has completed, so a failed start caches nothing.
                var newPage = await new CallCenterPage().InitializeAsync(applicationBase);
                // The indexer overwrites any existing entry instead of throwing as Add would.
                applicationBase.PageCache[key] = newPage;
                return newPage;
            }
        }

        /// <summary>
        /// Contains no await, so it runs synchronously and returns an already completed task.
        /// </summary>
        private async Task<CallCenterPage> InitializeAsync(WinClient.Model.ApplicationBase applicationBase)
        {
            _applicationBaseUI = applicationBase;
            _applicationBase = ApplicationBaseX.Instance();

            // CallCenterMini uses the same key, so both views bind to one shared view model.
            string key = typeof(CallCenterViewModel).FullName;
            if (_applicationBaseUI.ViewModelCache.TryGetValue(key, out object viewModelObj))
            {
                ViewModel = (CallCenterViewModel)viewModelObj;
            }
            else
            {
                ViewModel = new CallCenterViewModel(_applicationBase);
                _applicationBaseUI.ViewModelCache.Add(key, ViewModel);
            }

            GlobalViewModel.CallCenterMiniVisible = false;

            // Runs after ViewModel and the fields are set, so XAML bindings find them in place.
            InitializeComponent();


            return this;
        }

        public CallCenterViewModel ViewModel { get; set; }

        public GlobalViewModel GlobalViewModel
        {
            get { return _applicationBaseUI.GlobalViewModel; }
        }

        #region Event handler
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The null-conditional makes unloading a no-op when no CallCenter service exists.
            _applicationBase.CallCenter?.StopPolling();
        }

        /// <summary>
        /// Async void, so an exception from the awaited poll is not returned to any caller.
        /// CallCenter must be non-null here, since it is dereferenced without a check.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Marks the call-center button as active in the main button bar when one exists.
            if (_applicationBaseUI.MainButtonBar != null)
                _applicationBaseUI.MainButtonBar.ActiveButton = ActiveButtonType.CallCenter;

            // On the first opening no poll is awaited here. On later openings, for example after
            // leaving and returning via CreateAsync, one poll completes before periodic polling
            // resumes, so the page shows current data.
            if (!_isFirstTimeOpening)
            {
                await _applicationBase.CallCenter.PollCallCenterDataAsync(_applicationBase.ApplicationShutdowncancellationToken);
            }

            _applicationBase.CallCenter.StartPolling();
        }

        private async void btnMini_Click(object sender, AppButtonClickedEventArgs e)
        {
            // Set before navigating so the widget appears on the phone page.
            GlobalViewModel.CallCenterMiniVisible = true;
            var page = await PhonePage.CreateAsync(_applicationBaseUI);
            Switcher.Switch(page);
        }

        /// <summary>
        /// Agent-wide status calls pass 0 as the queue id. The task is discarded, so its outcome is
        /// not observed here.
        /// </summary>
        private void btnLogin_Click(object sender, AppButtonClickedEventArgs e)
        {
            _ = CallCenter.SetQueueStatusAsync(0, CallCenterAgentStatusType.Active, _applicationBase.ApplicationShutdowncancellationToken);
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
            // The Tag must hold a CallCenterQueue, or the cast throws. A sender that is not an
            // SVGButton is ignored.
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

        #region call center
        private void btnCall_Click(object sender, AppButtonClickedEventArgs e)
        {
            SVGButton btn = sender as SVGButton;
            if (btn != null)
            {
                // The Tag must hold a QueueCallHistoryItem. The dialog is modeless because it uses
                // Show, and it is owned by and centered on the main window.
                CallCenterQueueCallbackView queueCallbackView = new CallCenterQueueCallbackView((QueueCallHistoryItem)btn.Tag, _applicationBase, _applicationBaseUI)
                {
                    Owner = Switcher.mainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                queueCallbackView.Show();
            }
        }

        private void QueueCallLogs_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // May fire on every scroll event while the thumb stays within the threshold, so
            // LoadNextPage can be called repeatedly.
            if (e.IsThumbAtBottom(150))
                ViewModel.LoadNextPage();
        }
        #endregion

        #endregion

        #region Private Methods
        /// <summary>
        /// Starts true and is set false only by a CreateAsync cache hit. Nothing sets it back to
        /// true.
        /// </summary>
        private bool _isFirstTimeOpening = true;

        /// <summary>
        /// Static logger keyed by this class's type through reflection.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
