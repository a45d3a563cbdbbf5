/*
 * Shows an SVG image from SVGImageCache and swaps in _HL and _MO variants as IsHighlighted and
 * mouse hover change. Setting Source derives both variant names and immediately shows the variant
 * for the current highlight state. Hovering shows the mouse-over image for a while, and MouseLeave
 * goes back to the highlighted or normal one. There is no disabled state and no click event.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinClient.Model.Events;
using WinClient.Tools;

namespace WinClient.UserControls {
    /// <summary>
    /// Interaction logic for SVGImageEx.xaml
    /// </summary>
    public partial class SVGImageEx :UserControl {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source",
                typeof(string),
                typeof(SVGImageEx) ,
                new PropertyMetadata(null , SourcePropertyChanged));
        /// <summary>
        /// Declared on this class under the name Width. Its callback resizes only the inner SVG
        /// image.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
         DependencyProperty.Register("Width",
             typeof(double),
             typeof(SVGImageEx) ,
             new PropertyMetadata(0.0 , WidthPropertyChanged));
        public static readonly DependencyProperty HeightProperty =
          DependencyProperty.Register("Height",
              typeof(double),
              typeof(SVGImageEx) ,
              new PropertyMetadata(0.0 , HeightPropertyChanged));
        public static readonly DependencyProperty IsHighlightedProperty =
         DependencyProperty.Register("IsHighlighted",
             typeof(bool),
             typeof(SVGImageEx) ,
             new PropertyMetadata(false , IsHighlightedPropertyChanged));
        /// <summary>
        /// Variant paths derived when Source is set. They are null until then.
        /// </summary>
        private string _sourceHighlighted;
        private string _sourceMouseover;
        public SVGImageEx() {
            InitializeComponent();
        }
        public string Source {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty , value);
        }
        private static void SourcePropertyChanged(DependencyObject sender , DependencyPropertyChangedEventArgs e) {
            if (e.NewValue != null) {
                SVGImageEx svgUserControl = (SVGImageEx)sender;
                string source = (string)e.NewValue;
                // Adds the suffix before the extension in the same folder. For example,
                // Icons\send.svg gives Icons\send_HL.svg and Icons\send_MO.svg.
                svgUserControl._sourceHighlighted = Path.GetDirectoryName(source) + "\\" + Path.GetFileNameWithoutExtension(source) + "_HL" + Path.GetExtension(source);
                svgUserControl._sourceMouseover = Path.GetDirectoryName(source) + "\\" + Path.GetFileNameWithoutExtension(source) + "_MO" + Path.GetExtension(source);
                // The highlight state is applied at once, so changing Source does not drop an
                // active highlight.
                if (svgUserControl.IsHighlighted) {
                    // A cache miss keeps the image currently shown.
                    svgUserControl.SVGImageElement.UriSource = SVGImageCache.Get(svgUserControl._sourceHighlighted) ?? svgUserControl.SVGImageElement.UriSource;
                }
                else {
                    svgUserControl.SVGImageElement.UriSource = SVGImageCache.Get(svgUserControl.Source) ?? svgUserControl.SVGImageElement.UriSource;
                 }
            }
        }
        public double Width {
            get => (double)GetValue(WidthProperty);
            set => SetValue(WidthProperty , value);
        }
        private static void WidthPropertyChanged(DependencyObject sender , DependencyPropertyChangedEventArgs e) {
            if (e.NewValue != null) {
                SVGImageEx svgUserControl = (SVGImageEx)sender;
                svgUserControl.SVGImageElement.Width = (double)e.NewValue;
            }
        }

        public double Height {
            get => (double)GetValue(HeightProperty);
            set => SetValue(HeightProperty , value);
        }
        private static void HeightPropertyChanged(DependencyObject sender , DependencyPropertyChangedEventArgs e) {
            if (e.NewValue != null) {
                SVGImageEx svgUserControl = (SVGImageEx)sender;
                svgUserControl.SVGImageElement.Height = (double)e.NewValue;
            }
        }
        public bool IsHighlighted {
            get => (bool)GetValue(IsHighlightedProperty);
            set => SetValue(IsHighlightedProperty , value);
        }
        private static void IsHighlightedPropertyChanged(DependencyObject sender , DependencyPropertyChangedEventArgs e) {
            if (e.NewValue != null) {
                SVGImageEx svgUserControl = (SVGImageEx)sender;
                // Turning the highlight on shows _HL, and turning it off returns to Source. If
                // Source has never been set, both paths are null and nothing changes.
                if ((bool)e.NewValue) {
                    if (!string.IsNullOrWhiteSpace(svgUserControl._sourceHighlighted)) {
                        svgUserControl.SVGImageElement.UriSource = SVGImageCache.Get(svgUserControl._sourceHighlighted) ?? svgUserControl.SVGImageElement.UriSource;
                    }
                }
                else {
                    if (!string.IsNullOrWhiteSpace(svgUserControl.Source)) {
                        svgUserControl.SVGImageElement.UriSource = SVGImageCache.Get(svgUserControl.Source) ?? svgUserControl.SVGImageElement.UriSource;
                    }
                }
            }
        }
        /// <summary>
        /// Unlike SVGButton, hover applies in every state, because this control has no enabled flag
        /// of its own.
        /// </summary>
        private void UserControl_MouseEnter(object sender , MouseEventArgs e) {
            if (!string.IsNullOrWhiteSpace(_sourceMouseover)) {
                SVGImageElement.UriSource = SVGImageCache.Get(_sourceMouseover) ?? SVGImageElement.UriSource;
            }
        }
        /// <summary>
        /// If the pointer leaves while the image is highlighted, the _HL image comes back rather
        /// than the plain one.
        /// </summary>
        private void UserControl_MouseLeave(object sender , MouseEventArgs e) {
            if (IsHighlighted) {
                if (!string.IsNullOrWhiteSpace(_sourceHighlighted)) {
                    SVGImageElement.UriSource = SVGImageCache.Get(_sourceHighlighted) ?? SVGImageElement.UriSource;
                }
            }
            else {
                if (!string.IsNullOrWhiteSpace(Source)) {
                    SVGImageElement.UriSource = SVGImageCache.Get(Source) ?? SVGImageElement.UriSource;
                }
            }
        }
    }
}
