/*
 * Code-behind for the audio settings resource dictionary. When its base grid loads, it takes the
 * Audio child of the grid's SettingsViewModel and stores it, and it does nothing else.
 */
using System.Windows;
using System.Windows.Controls;
using WinClient.Tools;
using WinClient.ViewModel.Settings;
using WinClient.ViewModel;

namespace WinClient.View.Settings
{
    /// <summary>
    /// Interaction logic for AudioPage.xaml
    /// </summary>
    public partial class AudioPage : ResourceDictionary
    {
        private AudioViewModel _viewModel;

        public AudioPage()
        {
            InitializeComponent();
        }

        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            SettingsViewModel viewModel = (SettingsViewModel)((sender as Grid).DataContext);
            this._viewModel = viewModel.Audio;
        }
    }
}
