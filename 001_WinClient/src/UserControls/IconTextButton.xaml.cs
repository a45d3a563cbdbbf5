/*
 * Button face that pairs a picture, either an image or a font glyph, with a text label and exposes
 * their look as properties. Each dependency property callback copies its new value straight onto a
 * named inner element. The defaults in the registrations reach those elements only when a property
 * is actually set, because WPF skips the callback for a default. Orientation and DistanceIconText
 * both feed CalculateDistanceIconText, which puts the gap on the side of the text that faces the
 * icon. At Loaded the control shows the image if it has a source and the glyph otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WinClient.UserControls
{
    /// <summary>
    /// Interaction logic for IconTextButton.xaml
    /// </summary>
    public partial class IconTextButton : System.Windows.Controls.UserControl
    {
        public IconTextButton()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Puts the gap in the text's margin on the side facing the icon and zeroes the other side,
        /// keeping Right and Bottom. For example, 8 with a horizontal panel gives Left 8 and Top 0,
        /// and switching to vertical gives Top 8 and Left 0.
        /// </summary>
        private void CalculateDistanceIconText(double value)
        {
            Thickness newMargin = buttonText.Margin;
            // Reads panel.Orientation rather than the Orientation property, so callers must update
            // the panel first.
            if (panel.Orientation == Orientation.Vertical)
            {
                newMargin.Top = value;
                newMargin.Left = 0;
            }
            else
            {
                newMargin.Left = value;
                newMargin.Top = 0;
            }

            buttonText.Margin = newMargin;
        }

        /// <summary>
        /// The 0.0 default leaves the text margin from XAML in place, since no callback runs until
        /// a value is set.
        /// </summary>
        public static readonly DependencyProperty DistanceIconTextProperty =
                   DependencyProperty.Register("DistanceIconText", typeof(double), typeof(IconTextButton), new PropertyMetadata(0.0, DistanceIconTextPropertyChanged));

        public double DistanceIconText
        {
            get { return (double)GetValue(DistanceIconTextProperty); }
            set { SetValue(DistanceIconTextProperty, value); }
        }

        private static void DistanceIconTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconTextButton iconTextButton = (IconTextButton)sender;
            iconTextButton.CalculateDistanceIconText((double)e.NewValue);
        }

        public static readonly DependencyProperty TextColorProperty =
                   DependencyProperty.Register("TextColor", typeof(Brush), typeof(IconTextButton), new PropertyMetadata(new SolidColorBrush(Colors.White), TextColorPropertyChanged));

        public Brush TextColor
        {
            get { return (Brush)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        private static void TextColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconTextButton IconTextButton = (IconTextButton)sender;
            IconTextButton.buttonText.Foreground = (Brush)e.NewValue;
        }

        /// <summary>
        /// Plain wrapper over buttonText.Text, so unlike TextColor or TextSize it cannot be the
        /// target of a binding.
        /// </summary>
        public string Text
        {
            get { return buttonText.Text; }
            set { buttonText.Text = value;  }
        }

        public static readonly DependencyProperty TextSizeProperty =
                   DependencyProperty.Register("TextSize", typeof(double), typeof(IconTextButton), new PropertyMetadata(10.0, TextSizePropertyChanged));

        public double TextSize
        {
            get { return (double)GetValue(TextSizeProperty); }
            set { SetValue(TextSizeProperty, value); }
        }

        private static void TextSizePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconTextButton IconTextButton = (IconTextButton)sender;
            IconTextButton.buttonText.FontSize = (double)e.NewValue;
        }


        /// <summary>
        /// Plain wrappers over buttonImage's size; they affect only the image, not the font glyph,
        /// whose size comes from FontIconSize.
        /// </summary>
        public double ImageIconWidth
        {
            set { buttonImage.Width = value; }
            get { return buttonImage.Width; }
        }
        public double ImageIconHeight
        {
            set { buttonImage.Height = value; }
            get { return buttonImage.Height; }
        }

        public static readonly DependencyProperty ImageIconSourceProperty =
                   DependencyProperty.Register("ImageIconSource", typeof(ImageSource), typeof(IconTextButton), new PropertyMetadata(null, ImageIconSourcePropertyChanged));

        public ImageSource ImageIconSource
        {
            get { return (ImageSource)GetValue(ImageIconSourceProperty); }
            set { SetValue(ImageIconSourceProperty, value); }
        }

        private static void ImageIconSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconTextButton iconTextButton = (IconTextButton)sender;
            // Only sets the source; which of image and glyph is visible is decided in
            // UserControl_Loaded.
            iconTextButton.buttonImage.Source = (ImageSource)e.NewValue;
        }

        public static readonly DependencyProperty FontIconSizeProperty =
                   DependencyProperty.Register("FontIconSize", typeof(double), typeof(IconTextButton), new PropertyMetadata(10.0, FontIconSizePropertyChanged));

        public double FontIconSize
        {
            get { return (double)GetValue(FontIconSizeProperty); }
            set { SetValue(FontIconSizeProperty, value); }
        }

        private static void FontIconSizePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconTextButton iconTextButton = (IconTextButton)sender;
            iconTextButton.buttonIcon.FontSize = (double)e.NewValue;
        }


        public static readonly DependencyProperty FontIconFamilyProperty =
                  DependencyProperty.Register("FontIconFamily", typeof(FontFamily), typeof(IconTextButton), new PropertyMetadata(new FontFamily("Segoe MDL2 Assets"), FontIconFamilyPropertyChanged));

        public FontFamily FontIconFamily
        {
            get { return (FontFamily)GetValue(FontIconFamilyProperty); }
            set { SetValue(FontIconFamilyProperty, value); }
        }

        private static void FontIconFamilyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconTextButton IconTextButton = (IconTextButton)sender;
            IconTextButton.buttonIcon.FontFamily = (FontFamily)e.NewValue;
        }

        /// <summary>
        /// The characters shown in FontIconFamily; they are visible only when no image source is
        /// present at Loaded.
        /// </summary>
        public string FontIconText
        {
            get { return buttonIcon.Text; }
            set { buttonIcon.Text = value; }
        }

        public static readonly DependencyProperty FontIconColorProperty =
                   DependencyProperty.Register("FontIconColor", typeof(Brush), typeof(IconTextButton), new PropertyMetadata(new SolidColorBrush(Colors.White), FontIconColorPropertyChanged));

        public Brush FontIconColor
        {
            get { return (Brush)GetValue(FontIconColorProperty); }
            set { SetValue(FontIconColorProperty, value); }
        }

        private static void FontIconColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconTextButton IconTextButton = (IconTextButton)sender;
            IconTextButton.buttonIcon.Foreground = (Brush)e.NewValue;
        }


        public static readonly DependencyProperty OrientationProperty =
                 DependencyProperty.Register("Orientation", typeof(Orientation), typeof(IconTextButton), new PropertyMetadata(Orientation.Vertical, OrientationPropertyChanged));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private static void OrientationPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconTextButton iconTextButton = (IconTextButton)sender;
            // The panel is updated before the recalculation because CalculateDistanceIconText
            // reads the panel's orientation to move the gap to the matching side.
            iconTextButton.panel.Orientation = (Orientation)e.NewValue;
            iconTextButton.CalculateDistanceIconText(iconTextButton.DistanceIconText);
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The choice is made only here. Setting ImageIconSource after Loaded changes the image
            // source but not which element is visible until Loaded fires again. Source is null if
            // ImageIconSource was never set, so the glyph is shown.
            if (buttonImage.Source == null)
            {
                buttonImage.Visibility = System.Windows.Visibility.Collapsed;
                buttonIcon.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                buttonImage.Visibility = System.Windows.Visibility.Visible;
                buttonIcon.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
