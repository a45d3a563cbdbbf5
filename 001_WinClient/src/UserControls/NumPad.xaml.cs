/*
 * A WPF phone-style keypad control with keys 0 to 9, star and hash. Each key's mouse-down handler
 * raises the Click event with that key's character as a one-character string. Three brush
 * dependency properties style the pad: their change callbacks copy the new brush straight onto
 * named elements of the control's markup, the grid for the pad background, the twelve buttons for
 * button background and twelve text elements for the key labels. The markup must be loaded by the
 * constructor before any callback runs, since each callback reaches into those named elements.
 */
using WinClient.Model.Events;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WinClient.UserControls
{
    /// <summary>
    /// Interaction logic for NumPad.xaml
    /// </summary>
    public partial class NumPad : UserControl
    {
        /// <summary>
        /// The default brush lives in the metadata, so every NumPad shares that one instance. WPF
        /// runs the change callback only when a value actually changes, so until BackgroundColor is
        /// set, mainGrid keeps whatever background its markup gives it.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register("BackgroundColor", typeof(Brush), typeof(NumPad), new PropertyMetadata(new SolidColorBrush(Colors.White), BackgroundColorPropertyChanged));
        /// <summary>
        /// Raised on mouse-down rather than on release, so one press gives one event even if the
        /// pointer leaves the key before release; with no subscribers nothing happens.
        /// </summary>
        public event NumPadButtonClickedEventHandler? Click;

        public NumPad()
        {
            // Must stay first: it creates mainGrid and the named buttons and text elements that
            // the change callbacks assign to.
            InitializeComponent();
        }

        public Brush BackgroundColor
        {
            get { return (Brush)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        private static void BackgroundColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because the property is registered with NumPad as its owner type.
            NumPad numPad = (NumPad)sender;
            numPad.mainGrid.Background = (Brush)e.NewValue;
        }

        public static readonly DependencyProperty ButtonBackgroundColorProperty = DependencyProperty.Register("ButtonBackgroundColor", typeof(Brush), typeof(NumPad), new PropertyMetadata(new SolidColorBrush(Colors.White), ButtonBackgroundColorPropertyChanged));

        public Brush ButtonBackgroundColor
        {
            get { return (Brush)GetValue(ButtonBackgroundColorProperty); }
            set { SetValue(ButtonBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Sets only the twelve button elements; the label colours are handled separately by
        /// ButtonForegroundColorPropertyChanged.
        /// </summary>
        private static void ButtonBackgroundColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            NumPad numPad = (NumPad)sender;
            numPad.btnNumber0.Background = (Brush)e.NewValue;
            numPad.btnNumber1.Background = (Brush)e.NewValue;
            numPad.btnNumber2.Background = (Brush)e.NewValue;
            numPad.btnNumber3.Background = (Brush)e.NewValue;
            numPad.btnNumber4.Background = (Brush)e.NewValue;
            numPad.btnNumber5.Background = (Brush)e.NewValue;
            numPad.btnNumber6.Background = (Brush)e.NewValue;
            numPad.btnNumber7.Background = (Brush)e.NewValue;
            numPad.btnNumber8.Background = (Brush)e.NewValue;
            numPad.btnNumber9.Background = (Brush)e.NewValue;
            numPad.btnHash.Background = (Brush)e.NewValue;
            numPad.btnStar.Background = (Brush)e.NewValue;
        }

        public static readonly DependencyProperty ButtonForegroundColorProperty = DependencyProperty.Register("ButtonForegroundColor", typeof(Brush), typeof(NumPad), new PropertyMetadata(new SolidColorBrush(Colors.White), ButtonForegroundColorPropertyChanged));

        public Brush ButtonForegroundColor
        {
            get { return (Brush)GetValue(ButtonForegroundColorProperty); }
            set { SetValue(ButtonForegroundColorProperty, value); }
        }

        /// <summary>
        /// Applies the brush to the text elements inside the buttons, not to the buttons
        /// themselves, so label colour changes without touching the button surface.
        /// </summary>
        private static void ButtonForegroundColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            NumPad numPad = (NumPad)sender;
            numPad.btnNumberText0.Foreground = (Brush)e.NewValue;
            numPad.btnNumberText1.Foreground = (Brush)e.NewValue;
            numPad.btnNumberText2.Foreground = (Brush)e.NewValue;
            numPad.btnNumberText3.Foreground = (Brush)e.NewValue;
            numPad.btnNumberText4.Foreground = (Brush)e.NewValue;
            numPad.btnNumberText5.Foreground = (Brush)e.NewValue;
            numPad.btnNumberText6.Foreground = (Brush)e.NewValue;
            numPad.btnNumberText7.Foreground = (Brush)e.NewValue;
            numPad.btnNumberText8.Foreground = (Brush)e.NewValue;
            numPad.btnNumberText9.Foreground = (Brush)e.NewValue;
            numPad.btnHashText.Foreground = (Brush)e.NewValue;
            numPad.btnStarText.Foreground = (Brush)e.NewValue;
        }

        private void btnNumber1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each press builds new event args; this key sends "1", and the other handlers follow
            // the same pattern with their own character.
            Click?.Invoke(this, new NumPadButtonClickedEventArgs("1"));
        }

        private void btnNumber2_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Click?.Invoke(this, new NumPadButtonClickedEventArgs("2"));
        }

        private void btnNumber3_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Click?.Invoke(this, new NumPadButtonClickedEventArgs("3"));
        }

        private void btnNumber4_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Click?.Invoke(this, new NumPadButtonClickedEventArgs("4"));
        }

        private void btnNumber5_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Click?.Invoke(this, new NumPadButtonClickedEventArgs("5"));
        }

        private void btnNumber6_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Click?.Invoke(this, new NumPadButtonClickedEventArgs("6"));
        }

        private void btnNumber7_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Click?.Invoke(this, new NumPadButtonClickedEventArgs("7"));
        }

        private void btnNumber8_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Click?.Invoke(this, new NumPadButtonClickedEventArgs("8"));
        }

        private void btnNumber9_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Click?.Invoke(this, new NumPadButtonClickedEventArgs("9"));
        }

        private void btnStar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The star key sends the literal "*", so subscribers receive symbols as well as digits
            // and cannot assume numeric input.
            Click?.Invoke(this, new NumPadButtonClickedEventArgs("*"));
        }

        private void btnNumber0_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Click?.Invoke(this, new NumPadButtonClickedEventArgs("0"));
        }

        private void btnHash_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The hash key sends "#"; with star this makes twelve possible values, the only
            // strings Click ever carries.
            Click?.Invoke(this, new NumPadButtonClickedEventArgs("#"));
        }
    }
}
