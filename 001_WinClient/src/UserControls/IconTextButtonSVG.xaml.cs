/*
 * Button face that pairs a vector icon taken from resources with a text label, combining the label
 * and layout logic of the glyph button with the Path copying of the standalone SVG icon. Icon
 * copies a Path from resources into iconContainer and IconColor fills it. The last brush is cached
 * so the two can be set in either order. Only Fill is set here, so the stroke stays as the
 * resource defines it. Orientation and DistanceIconText place the gap between icon and text, and
 * the other properties copy their values onto buttonText.
 */
using QUAROZO.Domain.Models.Others;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WinClient.UserControls
{
    /// <summary>
    /// Interaction logic for IconTextButtonSVG.xaml
    /// </summary>
    public partial class IconTextButtonSVG : System.Windows.Controls.UserControl
    {
        public IconTextButtonSVG()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Same rule as in the glyph button: for example, DistanceIconText 6 on a vertical panel
        /// gives the text Top 6 and Left 0, while Right and Bottom keep their XAML values.
        /// </summary>
        private void CalculateDistanceIconText(double value)
        {
            Thickness newMargin = buttonText.Margin;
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

        public static readonly DependencyProperty DistanceIconTextProperty =
                   DependencyProperty.Register("DistanceIconText", typeof(double), typeof(IconTextButtonSVG), new PropertyMetadata(0.0, DistanceIconTextPropertyChanged));

        public double DistanceIconText
        {
            get { return (double)GetValue(DistanceIconTextProperty); }
            set { SetValue(DistanceIconTextProperty, value); }
        }

        private static void DistanceIconTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconTextButtonSVG iconTextButton = (IconTextButtonSVG)sender;
            iconTextButton.CalculateDistanceIconText((double)e.NewValue);
        }


        public static readonly DependencyProperty TextColorProperty =
                   DependencyProperty.Register("TextColor", typeof(Brush), typeof(IconTextButtonSVG), new PropertyMetadata(new SolidColorBrush(Colors.White), TextColorPropertyChanged));

        public Brush TextColor
        {
            get { return (Brush)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        private static void TextColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconTextButtonSVG IconTextButton = (IconTextButtonSVG)sender;
            IconTextButton.buttonText.Foreground = (Brush)e.NewValue;
        }

        public string Text
        {
            get { return buttonText.Text; }
            set { buttonText.Text = value; }
        }

        /// <summary>
        /// The 10.0 default reaches buttonText only once TextSize gets a value; until then the font
        /// size comes from XAML.
        /// </summary>
        public static readonly DependencyProperty TextSizeProperty =
                   DependencyProperty.Register("TextSize", typeof(double), typeof(IconTextButtonSVG), new PropertyMetadata(10.0, TextSizePropertyChanged));

        public double TextSize
        {
            get { return (double)GetValue(TextSizeProperty); }
            set { SetValue(TextSizeProperty, value); }
        }

        private static void TextSizePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconTextButtonSVG IconTextButton = (IconTextButtonSVG)sender;
            IconTextButton.buttonText.FontSize = (double)e.NewValue;
        }



        /// <summary>
        /// Plain wrappers over buttonIcon's size, so they take plain values in XAML but cannot be
        /// the target of a binding.
        /// </summary>
        public double IconWidth
        {
            set { buttonIcon.Width = value; }
            get { return buttonIcon.Width; }
        }
        public double IconHeight
        {
            set { buttonIcon.Height = value; }
            get { return buttonIcon.Height; }
        }

        public static readonly DependencyProperty IconColorProperty = DependencyProperty.Register(
           "IconColor",
           typeof(Brush),
           typeof(IconTextButtonSVG),
           new PropertyMetadata(new SolidColorBrush(Colors.White), IconColorPropertyChanged));

        /// <summary>
        /// Last IconColor set, reapplied to each new Path. It stays null until IconColor gets a
        /// value, since the White default never runs the callback, and the copied Path then keeps
        /// its resource Fill.
        /// </summary>
        private Brush _cachedBrush;
        public Brush IconColor
        {
            get
            {
                return (Brush)GetValue(IconColorProperty);
            }
            set
            {
                SetValue(IconColorProperty, value);
            }
        }
        private static void IconColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconTextButtonSVG iconTextButton = (IconTextButtonSVG)sender;

            iconTextButton._cachedBrush = (Brush)e.NewValue;

            // iconContainer's child must be a Path or null, or the cast throws; when it is null
            // the brush is only cached and is applied once Icon loads a Path.
            Path icon = (Path)iconTextButton.iconContainer.Child;
            if (icon != null)
            {
                icon.Fill = (Brush)e.NewValue;
            }
        }

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
          "Icon",
          typeof(string),
          typeof(IconTextButtonSVG),
          new PropertyMetadata(string.Empty, IconPropertyChanged));

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// A copy of the Path from resources is placed in the Viewbox, so each control has its own
        /// Path and the brushes set on it stay with this control. A key that is missing, or the
        /// empty default, leaves the current child in place.
        /// </summary>
        private static void IconPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconTextButtonSVG iconTextButton = (IconTextButtonSVG)sender;
            // TryFindResource searches this control, its ancestors and the application resources;
            // a resource under this key that is not a Path makes the cast throw.
            Path icon = (Path)iconTextButton.TryFindResource((string)e.NewValue);

            if (icon != null)
            {
                icon = (Path)XamlReader.Parse(XamlWriter.Save(icon));
                iconTextButton.iconContainer.Child = icon;
                if (iconTextButton._cachedBrush != null)
                {
                    icon.Fill = iconTextButton._cachedBrush;
                }
            }
        }

        public static readonly DependencyProperty OrientationProperty =
              DependencyProperty.Register("Orientation", typeof(Orientation), typeof(IconTextButtonSVG), new PropertyMetadata(Orientation.Vertical, OrientationPropertyChanged));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private static void OrientationPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconTextButtonSVG iconTextButton = (IconTextButtonSVG)sender;
            // The panel must change first because CalculateDistanceIconText reads
            // panel.Orientation to choose the side for the gap.
            iconTextButton.panel.Orientation = (Orientation)e.NewValue;
            iconTextButton.CalculateDistanceIconText(iconTextButton.DistanceIconText);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
