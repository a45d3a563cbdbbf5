/*
 * Page listing recent history entries, with a filter popup that opens on hover. It is built
 * through the async factory CreateAsync, which records a tracking event, creates the instance and
 * awaits the view model before loading the XAML. Clicking a contact entry opens that contact's
 * TimelineDetailPage through Switcher. Two flags track whether the pointer is over the filter
 * button or the popup. Short one-shot timers close the popup only when neither is hovered.
 * Unloaded disposes the view model.
 */
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using QUAROZO.Utilities;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WinClient.Model;
using WinClient.UserControls;

namespace WinClient.View
{
    /// <summary>
    /// Interaction logic for VerlaufPage.xaml
    /// </summary>
    public partial class VerlaufPage : UserControl
    {
        private readonly static LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private WinClient.Model.ApplicationBase _applicationBaseUI;
        private ApplicationBaseX _applicationBase;
        public WinClient.ViewModel.VerlaufViewModel ViewModel { get; set; }
        private bool _mouseOnPopupFilter;
        private bool _mouseOnButtonFilter;

        /// <summary>
        /// Use this factory. The implicit parameterless constructor leaves the fields and ViewModel
        /// unset and does not load the XAML.
        /// </summary>
        public static Task<VerlaufPage> CreateAsync(WinClient.Model.ApplicationBase applicationBase)
        {
            AppCenterHelper.TrackEvent("OpenPageVerlauf");
            var recentsPage = new VerlaufPage();
            return recentsPage.InitializeAsync(applicationBase);
        }

        private async Task<VerlaufPage> InitializeAsync(WinClient.Model.ApplicationBase applicationBase)
        {
            this._applicationBaseUI = applicationBase;
            this._applicationBase = ApplicationBaseX.Instance();
            // The view model is created before InitializeComponent, so it already exists while the
            // XAML is being loaded.
            this.ViewModel = await WinClient.ViewModel.VerlaufViewModel.CreateAsync(this._applicationBase);

            this.InitializeComponent();
            return this;
        }

        public void VerlaufItemClicked(VerlaufItem verlaufItem)
        {
            // Only VerlaufKontaktItem entries navigate, and other item types are ignored. A new
            // Kontakt is built from the entry's Jid and ContactInfo.
            if (verlaufItem is VerlaufKontaktItem)
            {
                Kontakt kontakt = new Kontakt();
                kontakt.SetJid(verlaufItem.Jid);
                kontakt.ContactInfo = ((VerlaufKontaktItem)verlaufItem).ContactInfo;
                Switcher.Switch(new TimelineDetailPage(this._applicationBaseUI, kontakt));
            }
        }

        private void btnFilter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click reopens the popup the same way hovering does, for example after a filter
            // choice closed it while the pointer stayed on the button.
            btnFilter_MouseEnter(sender, e);
        }

        private void btnFilter_MouseEnter(object sender, MouseEventArgs e)
        {
            _mouseOnButtonFilter = true;
            popupFilter.IsOpen = true;
        }

        private void btnFilter_MouseLeave(object sender, MouseEventArgs e)
        {
            _mouseOnButtonFilter = false;

            // The 100 ms delay gives the pointer time to move from the button onto the popup. If
            // popupFilter_MouseEnter sets its flag within that time, the popup stays open. Each
            // leave creates its own timer, which stops after its first tick.
            DispatcherTimer popupTimer = new DispatcherTimer(DispatcherPriority.Background);
            popupTimer.Interval = TimeSpan.FromMilliseconds(100);
            popupTimer.Tick += (obj, evt) =>
            {
                if (!_mouseOnPopupFilter) popupFilter.IsOpen = false;
                popupTimer.Stop();
            };
            popupTimer.Start();
        }

        private void popupFilter_MouseEnter(object sender, MouseEventArgs e)
        {
            _mouseOnPopupFilter = true;
        }

        private void popupFilter_MouseLeave(object sender, MouseEventArgs e)
        {
            _mouseOnPopupFilter = false;

            DispatcherTimer popupTimer = new DispatcherTimer(DispatcherPriority.Background);
            popupTimer.Interval = TimeSpan.FromMilliseconds(100);
            popupTimer.Tick += (obj, evt) =>
            {
                // This mirrors the button case: leaving the popup closes it only if the pointer
                // has not come back onto the button within 100 ms.
                if (!_mouseOnButtonFilter) popupFilter.IsOpen = false;
                popupTimer.Stop();
            };
            popupTimer.Start();
        }

        private void btnFilterAll_Click(object sender, RoutedEventArgs e)
        {
            // Each filter choice closes the popup before setting Filter on the view model.
            popupFilter.IsOpen = false;
            this.ViewModel.Filter = QUAROZO.Domain.Models.Others.TimelineItem.FilterType.All;
        }

        private void btnFilterMissedCalls_Click(object sender, RoutedEventArgs e)
        {
            popupFilter.IsOpen = false;
            this.ViewModel.Filter = QUAROZO.Domain.Models.Others.TimelineItem.FilterType.MissedCalls;
        }

        private void btnFilterAllCalls_Click(object sender, RoutedEventArgs e)
        {
            popupFilter.IsOpen = false;
            this.ViewModel.Filter = QUAROZO.Domain.Models.Others.TimelineItem.FilterType.AllCalls;
        }

        private void btnChats_Click(object sender, RoutedEventArgs e)
        {
            popupFilter.IsOpen = false;
            this.ViewModel.Filter = QUAROZO.Domain.Models.Others.TimelineItem.FilterType.Chats;
        }
        private void btnSecure_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The view model is disposed every time the page unloads, and Loaded does not recreate
            // it.
            this.ViewModel.Dispose();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // When MainButtonBar is null, highlighting the Verlauf button is skipped.
            if (this._applicationBaseUI.MainButtonBar != null)
            {
                this._applicationBaseUI.MainButtonBar.ActiveButton = ActiveButtonType.Verlauf;
            }
        }
    }
}
