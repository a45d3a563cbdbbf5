/*
 * Implements an image button that shows one of four SVG variants from SVGImageCache, depending on
 * state, and raises Click after a completed left click. Setting Source derives the _HL, _MO and
 * _DA file names. IsEnabled, IsHighlighted and the mouse enter/leave handlers then choose a
 * variant: disabled wins over highlighted, highlighted wins over normal, and mouse-over applies
 * only while enabled. Whenever the cache returns null, the image already shown is kept. Press and
 * release are paired through mouse capture and _isMouseOverDown.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinClient.Model.Events;
using WinClient.Tools;

namespace WinClient.UserControls {
    /// <summary>
    /// Interaction logic for SVGButton.xaml
    /// </summary>
    public partial class SVGButton :UserControl {
        /// <summary>
        /// Base path of the normal image. The three other variant paths are derived from it in
        /// SourcePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source",
                typeof(string),
                typeof(SVGButton) ,
                new PropertyMetadata(null , SourcePropertyChanged));
        /// <summary>
        /// Declared on this class under the name Width. Its callback only forwards the value to the
        /// inner SVG image.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
           DependencyProperty.Register("Width",
               typeof(double),
               typeof(SVGButton) ,
               new PropertyMetadata(0.0 , WidthPropertyChanged));
        public static readonly DependencyProperty HeightProperty =
          DependencyProperty.Register("Height",
              typeof(double),
              typeof(SVGButton) ,
              new PropertyMetadata(0.0 , HeightPropertyChanged));
        public static readonly DependencyProperty IsHighlightedProperty =
         DependencyProperty.Register("IsHighlighted",
             typeof(bool),
             typeof(SVGButton) ,
             new PropertyMetadata(false , IsHighlightedPropertyChanged));
        /// <summary>
        /// Declared on this class, so every state check inside SVGButton reads this property rather
        /// than the one UIElement provides.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled",
                typeof(bool),
                typeof(SVGButton) ,
                new PropertyMetadata(true , IsEnabledPropertyChanged));
        public event AppButtonClickedEventHandler Click;
        /// <summary>
        /// Set to true by a left press on the enabled button and cleared by the matching release.
        /// Click fires only while it is true.
        /// </summary>
        private bool _isMouseOverDown = false;
        private string _sourceHighlighted;
        private string _sourceMouseover;
        /// <summary>
        /// Derived variant paths. They stay null until Source is first set, which is what the
        /// IsNullOrWhiteSpace checks below detect.
        /// </summary>
        private string _sourceDisabled;
        /// <summary>
        /// Cursor to restore when the button is re-enabled. It starts as Hand and is overwritten
        /// with the current cursor each time the button is disabled.
        /// </summary>
        private Cursor _cursor = Cursors.Hand;
        public SVGButton() {
            InitializeComponent();
        }
        public string Source {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty , value);
        }
        private static void SourcePropertyChanged(DependencyObject sender , DependencyPropertyChangedEventArgs e) {
            if (e.NewValue != null) {
                SVGButton svgUserControl = (SVGButton)sender;
                string source = (string)e.NewValue;
                // Inserts a suffix before the extension, keeping the same folder. For example,
                // Icons\send.svg gives Icons\send_HL.svg, Icons\send_MO.svg and Icons\send_DA.svg.
                svgUserControl._sourceHighlighted = Path.GetDirectoryName(source) + "\\" + Path.GetFileNameWithoutExtension(source) + "_HL" + Path.GetExtension(source);
                svgUserControl._sourceMouseover = Path.GetDirectoryName(source) + "\\" + Path.GetFileNameWithoutExtension(source) + "_MO" + Path.GetExtension(source);
                svgUserControl._sourceDisabled = Path.GetDirectoryName(source) + "\\" + Path.GetFileNameWithoutExtension(source) + "_DA" + Path.GetExtension(source);
                // The variant for the current state is chosen right away, so changing Source on a
                // disabled or highlighted button shows the matching variant, not the plain image.
                if (svgUserControl.IsEnabled) {
                    if (svgUserControl.IsHighlighted) {
                        // If the cache has no entry for this path, the image already shown stays.
                        svgUserControl.SVGImageElement.UriSource = SVGImageCache.Get(svgUserControl._sourceHighlighted) ?? svgUserControl.SVGImageElement.UriSource;
                      }
                    else {
                        svgUserControl.SVGImageElement.UriSource = SVGImageCache.Get(svgUserControl.Source) ?? svgUserControl.SVGImageElement.UriSource;
                      }
                }
                else {
                    svgUserControl.SVGImageElement.UriSource = SVGImageCache.Get(svgUserControl._sourceDisabled) ?? svgUserControl.SVGImageElement.UriSource;
                 }
            }
        }
        public double Width {
            get => (double)GetValue(WidthProperty);
            set => SetValue(WidthProperty , value);
        }
        private static void WidthPropertyChanged(DependencyObject sender , DependencyPropertyChangedEventArgs e) {
            if (e.NewValue != null) {
                SVGButton svgUserControl = (SVGButton)sender;
                svgUserControl.SVGImageElement.Width = (double)e.NewValue;
            }
        }

        public double Height {
            get => (double)GetValue(HeightProperty);
            set => SetValue(HeightProperty , value);
        }
        private static void HeightPropertyChanged(DependencyObject sender , DependencyPropertyChangedEventArgs e) {
            if (e.NewValue != null) {
                SVGButton svgUserControl = (SVGButton)sender;
                svgUserControl.SVGImageElement.Height = (double)e.NewValue;
            }
        }
        public bool IsHighlighted {
            get => (bool)GetValue(IsHighlightedProperty);
            set => SetValue(IsHighlightedProperty , value);
        }
        private static void IsHighlightedPropertyChanged(DependencyObject sender , DependencyPropertyChangedEventArgs e) {
            if (e.NewValue != null) {
                SVGButton svgUserControl = (SVGButton)sender;
                // A disabled button ignores the highlight and keeps its disabled variant. It falls
                // back to Source only if no disabled path has been derived yet.
                if (svgUserControl.IsEnabled) {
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
                else {
                    if (!string.IsNullOrWhiteSpace(svgUserControl._sourceDisabled)) {
                        svgUserControl.SVGImageElement.UriSource = SVGImageCache.Get(svgUserControl._sourceDisabled) ?? svgUserControl.SVGImageElement.UriSource;
                    }
                    else if (!string.IsNullOrWhiteSpace(svgUserControl.Source)) {
                        svgUserControl.SVGImageElement.UriSource = SVGImageCache.Get(svgUserControl.Source) ?? svgUserControl.SVGImageElement.UriSource;
                    }
                }
            }
        }
        public bool IsEnabled {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty , value);
        }
        private static void IsEnabledPropertyChanged(DependencyObject sender , DependencyPropertyChangedEventArgs e) {
            if (e.NewValue != null) {
                SVGButton svgUserControl = (SVGButton)sender;
                if ((bool)e.NewValue) {
                    // Restores the cursor saved when the button was last disabled, or Hand if it
                    // never was.
                    svgUserControl.Cursor =  svgUserControl._cursor;
                    if (svgUserControl.IsHighlighted) {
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
                else {
                    // The current cursor is saved before switching to No, so re-enabling restores
                    // whatever cursor was in effect, including one set from outside the control.
                    svgUserControl._cursor = svgUserControl.Cursor;
                    svgUserControl.Cursor = Cursors.No;
                    if (!string.IsNullOrWhiteSpace(svgUserControl._sourceDisabled)) {
                        svgUserControl.SVGImageElement.UriSource = SVGImageCache.Get(svgUserControl._sourceDisabled) ?? svgUserControl.SVGImageElement.UriSource;
                    }
                    else {
                        if (!string.IsNullOrWhiteSpace(svgUserControl.Source)) {
                            svgUserControl.SVGImageElement.UriSource = SVGImageCache.Get(svgUserControl.Source) ?? svgUserControl.SVGImageElement.UriSource;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The mouse-over variant is shown only when enabled, so a disabled button keeps its _DA
        /// image as the pointer enters and leaves.
        /// </summary>
        private void UserControl_MouseEnter(object sender , MouseEventArgs e) {
            if (IsEnabled) {
                if (!string.IsNullOrWhiteSpace(_sourceMouseover)) {
                    SVGImageElement.UriSource = SVGImageCache.Get(_sourceMouseover) ?? SVGImageElement.UriSource;
                }
            }
        }
        /// <summary>
        /// Returns to the highlighted or normal image. The check on IsEnabled matches MouseEnter,
        /// which never swaps a disabled button to the mouse-over image.
        /// </summary>
        private void UserControl_MouseLeave(object sender , MouseEventArgs e) {
            if (IsEnabled) {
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
        private void UserControl_MouseDown(object sender , MouseButtonEventArgs e) {
            if (IsEnabled) {
                if (e.ChangedButton == MouseButton.Left) {
                    _isMouseOverDown = true;
                    // Capturing the mouse sends the release to this control even if the pointer
                    // has moved off it, so the press state always gets cleared.
                    CaptureMouse();
                    // Marking the event handled keeps parents' ordinary handlers from reacting to
                    // the same press.
                    e.Handled = true;
                }
            }
        }
        private void UserControl_MouseUp(object sender , MouseButtonEventArgs e) {
            if (IsEnabled) {
                if (e.ChangedButton == MouseButton.Left) {
                    ReleaseMouseCapture();
                    e.Handled = true;
                    // Releasing off the button cancels the click, so Click is raised only when
                    // both the press and the release happen on the button.
                    if (!IsMouseOver) {
                        _isMouseOverDown = false;
                    }
                    else if (IsMouseOver && _isMouseOverDown) {
                        _isMouseOverDown = false;
                        // Passes the mouse event's sender along with a new
                        // AppButtonClickedEventArgs.
                        Click?.Invoke(sender , new AppButtonClickedEventArgs());
                    }
                }
            }
        }}
}
