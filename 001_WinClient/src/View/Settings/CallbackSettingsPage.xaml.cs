using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using WinClient.Model.Events;
using static WinClient.Tools.SettingTypes;
using WinClient.ViewModel;
using WinClient.ViewModel.Settings;

namespace WinClient.View.Settings
{
    /// <summary>
    /// Interaktionslogik für CallbackSettingsPage.xaml
    /// </summary>
    public partial class CallbackSettingsPage : ResourceDictionary
    {
        // Logger
        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // ViewModel-Kontext
        private CallbackSettingsViewModel _viewModel;
        private Point _dragStartPoint;

        public CallbackSettingsPage()
        {
            InitializeComponent();
        }

        // Wird ausgeführt, sobald das Grid geladen ist
        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            SettingsViewModel baseViewModel = (SettingsViewModel)(sender as Grid).DataContext;
            _viewModel = baseViewModel.CallbackSettings;
        }

        // Wird beim Entladen des Grids ausgeführt
        private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        // Behandelt das Klicken des Zurück-Buttons
        private void btnBack_Click(object sender, AppButtonClickedEventArgs e)
        {
            _viewModel._baseViewModel.AktuelleAnsicht = SettingPageType.Telephony;
        }

        /// <summary>
        /// Records the start point in window coordinates, so the move handler can tell a drag from
        /// a plain click.
        /// </summary>
        private void Placeholder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStartPoint = e.GetPosition(null); // Speichert die Stelle, an der der Drag-Start stattfindet.
        }

        private void Placeholder_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point currentPosition = e.GetPosition(null); // Holt die aktuelle Mausposition
            // The delta is measured from the last mouse-down; a press made outside a placeholder
            // leaves an earlier start point in place.
            Vector delta = _dragStartPoint - currentPosition; // Berechnet den Delta-Vektor des Movements.

            if (e.LeftButton == MouseButtonState.Pressed) // Wenn der linke Mausbutton gedrückt ist...
            {
                // The system's minimum drag distances are used, so a small jitter while clicking
                // never starts a drag.
                if (Math.Abs(delta.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(delta.Y) > SystemParameters.MinimumVerticalDragDistance) // Überprüfung, ob festgelegte Drag-Distance überschritten wird.
                {
                    Border d = sender as Border;
                    // The Tag text is what gets dropped; a Border without a Tag throws here.
                    // DoDragDrop blocks until the drop completes or is cancelled.
                    DragDrop.DoDragDrop(d, d.Tag.ToString(), System.Windows.DragDropEffects.Copy); // Beginnt den Drag-Vorgang mit dem Text des Border-Elementes.
                }
            }
        }

        private void textBoxEmailText_DragEnter(object sender, DragEventArgs e)
        {
        }

        private void textBoxEmailText_Drop(object sender, DragEventArgs e)
        {
        }
    }
}
