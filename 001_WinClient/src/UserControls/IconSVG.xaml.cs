/*
 * Shows a vector icon whose shape is a Path taken from resources by key, with its fill and stroke
 * coming from two brush properties. Changing Icon copies the Path into iconContainer, and changing
 * a color stores the brush and applies it to the current Path. Both color callbacks cache their
 * brush and the Icon callback reapplies the cache to each new copy, so the colors and the icon can
 * be set in either order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WinClient.UserControls
{
    /// <summary>
    /// Interaction logic for IconSVG.xaml
    /// </summary>
    public partial class IconSVG : System.Windows.Controls.UserControl
    {
        public IconSVG()
        {
            InitializeComponent();

        }

        /// <summary>
        /// CLR wrappers over buttonIcon's size, so they can be given plain values in XAML but
        /// cannot be the target of a binding.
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
          typeof(IconSVG),
          new PropertyMetadata(new SolidColorBrush(Colors.White), IconColorPropertyChanged));

        /// <summary>
        /// Last IconColor set. It stays null until IconColor gets a value, because WPF does not run
        /// the change callback for the White default, so until then the copied Path keeps the Fill
        /// from its resource.
        /// </summary>
        private Brush _cachedFilldBrush;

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
            IconSVG iconTextButton = (IconSVG)sender;

            iconTextButton._cachedFilldBrush = (Brush)e.NewValue;

            // iconContainer's child must be a Path or null, or the cast throws; when it is null
            // the brush is only cached and is applied once Icon loads a Path.
            Path icon = (Path)iconTextButton.iconContainer.Child;
            if (icon != null)
            {
                icon.Fill = (Brush)e.NewValue;
            }
        }


        public static readonly DependencyProperty IconColorStrokeProperty = DependencyProperty.Register(
          "IconColorStroke",
         typeof(Brush),
         typeof(IconSVG),
         new PropertyMetadata(new SolidColorBrush(Colors.White), IconColorStrokePropertyChanged));

        private Brush _cachedStrokeBrush;

        public Brush IconColorStroke
        {
            get
            {
                return (Brush)GetValue(IconColorStrokeProperty);
            }
            set
            {
                SetValue(IconColorStrokeProperty, value);
            }
        }
        private static void IconColorStrokePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconSVG iconTextButton = (IconSVG)sender;

            iconTextButton._cachedStrokeBrush = (Brush)e.NewValue;

            Path icon = (Path)iconTextButton.iconContainer.Child;
            if (icon != null)
            {
                icon.Stroke = (Brush)e.NewValue;
            }
        }

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
          "Icon",
          typeof(string),
          typeof(IconSVG),
          new PropertyMetadata(string.Empty, IconPropertyChanged));

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        private static void IconPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconSVG iconTextButton = (IconSVG)sender;
            // TryFindResource searches this control, its ancestors and the application resources
            // and returns null for an unknown key; a resource under that key that is not a Path
            // makes the cast throw.
            Path icon = (Path)iconTextButton.TryFindResource((string)e.NewValue);

            if (icon != null)
            {
                // A copy of the resource becomes the Viewbox child, so each control has its own
                // Path and the brushes set on it stay with this control.
                icon = (Path)XamlReader.Parse(XamlWriter.Save(icon));
                iconTextButton.iconContainer.Child = icon;

                // Reapplies brushes set before this icon was loaded, so setting IconColor or
                // IconColorStroke before Icon still colors the new Path.
                if (iconTextButton._cachedFilldBrush != null)
                {
                    icon.Fill = iconTextButton._cachedFilldBrush;
                }
                if (iconTextButton._cachedStrokeBrush != null)
                {
                    icon.Stroke = iconTextButton._cachedStrokeBrush;
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
