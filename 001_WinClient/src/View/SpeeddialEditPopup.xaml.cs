/*
 * Shows a popup for editing one speed dial entry and reports the result to its owner. SetData
 * passes the entry to the view model. OK, or Enter, collapses the popup, updates the entry through
 * the view model, saves it through the shared speed dial handler, then raises OkButtonClick with
 * the new value and the previous one. Cancel and Escape only collapse the popup. Every path sets
 * IgnoreKeyPress back to false.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using WinClient.ViewModel;

namespace WinClient.View
{
    /// <summary>
    /// OldValue is null when the edited entry was empty before the edit, which tells handlers the
    /// entry was newly created.
    /// </summary>
    public class SpeedialEditOkEventArgs : EventArgs
    {
        public SpeedialEditOkEventArgs(Kurzwahl newValue, Kurzwahl oldValue)
        {
            NewValue = newValue;
            OldValue = oldValue;
        }

        public Kurzwahl NewValue { get; set; }
        public Kurzwahl OldValue { get; set; }
    }

    public partial class SpeeddialEditPopup : UserControl, INotifyPropertyChanged
    {
        public event SpeedialEditOkEventHandler OkButtonClick;
        public SpeeddialEditPopupViewModel ViewModel { get; set; }

        #region Privates

        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private ApplicationBaseX _applicationBase = null;

        #endregion

        /// <summary>
        /// The view model is created before InitializeComponent, so it exists while the XAML
        /// controls are built.
        /// </summary>
        public SpeeddialEditPopup()
        {
            _applicationBase = ApplicationBaseX.Instance();
            ViewModel = new SpeeddialEditPopupViewModel();
            InitializeComponent();
        }

        public void SetData(Kurzwahl speeddial)
        {
            ViewModel.Speeddial = speeddial;
        }

        #region Event handler

        /// <summary>
        /// isNewSpeeddial is read before the view model updates the entry, because after the update
        /// the entry would no longer be empty. The save is awaited before OkButtonClick is raised,
        /// so handlers run after the handler's save has completed.
        /// </summary>
        private async Task HandleOkAsync()
        {
            Visibility = Visibility.Collapsed;

            bool isNewSpeeddial = ViewModel.Speeddial.IsEmpty();
            ViewModel.UpdateSpeeddialAsync();
            await _applicationBase.SpeeddialHandler.SaveSpeeddialAsync(ViewModel.Speeddial);
            OkButtonClick?.Invoke(this, new SpeedialEditOkEventArgs(ViewModel.Speeddial, isNewSpeeddial ? null : ViewModel.OldSpeeddial));

            _applicationBase.IgnoreKeyPress = false;
        }

        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            await HandleOkAsync();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
            _applicationBase.IgnoreKeyPress = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private async void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                btnOk.Focus();
                // Marked handled before the await: the event routes on as soon as the handler
                // yields, and the focused OK button would otherwise run the save a second time.
                e.Handled = true;
                await HandleOkAsync();
            }
            else if (e.Key == Key.Escape)
            {
                // Like btnCancel_Click, Escape gives the key presses back to the main window.
                Visibility = Visibility.Collapsed;
                _applicationBase.IgnoreKeyPress = false;
                e.Handled = true;
            }
        }
    }
}
