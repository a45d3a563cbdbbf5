/*
 * Draws an SVG icon with a caption as a clickable control whose image and text colour switch
 * between a normal, a highlighted and a mouse-over look. Setting Source derives the highlighted
 * and mouse-over file names from it. The highlight callback and the mouse enter and leave handlers
 * then pick one of the three paths and load it through SVGImageCache. If the cache gives back
 * nothing, the current image stays. A left press captures the mouse, and a later release over the
 * control raises Click.
 */
using QUAROZO.Language;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WinClient.Model.Events;
using WinClient.Tools;

namespace WinClient.UserControls
{
    public partial class SVGTextButton : UserControl
    {
        /// <summary>
        /// Set by a left press on this control and cleared on every release, so Click fires only
        /// when both the press and the release happen here.
        /// </summary>
        private bool _isMouseOverDown = false;
        /// <summary>
        /// Highlighted and mouse-over image paths derived from Source; null until Source is first
        /// set to a non-null value, and hover or highlight swaps are skipped while they are empty.
        /// </summary>
        private string _sourceHighlighted;
        private string _sourceMouseover;

        /// <summary>
        /// Raised with a new AppButtonClickedEventArgs on a completed click; the sender passed on
        /// is the one given to the mouse-up handler.
        /// </summary>
        public event AppButtonClickedEventHandler Click;

        #region Constructor
        public SVGTextButton()
        {
            InitializeComponent();
        }
        #endregion

        #region Source

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(string), typeof(SVGTextButton), new PropertyMetadata(null, SourcePropertyChanged));

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Derives the two variant paths by adding a suffix before the extension, so Icons\chat.svg
        /// gives Icons\chat_HL.svg and Icons\chat_MO.svg. It then shows the image and text colour
        /// for the current highlight state. Setting Source to null leaves the image, the colours
        /// and the previously derived paths unchanged.
        /// </summary>
        private static void SourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                SVGTextButton ctl = (SVGTextButton)sender;
                string source = (string)e.NewValue;
                ctl._sourceHighlighted = Path.GetDirectoryName(source) + "\\" + Path.GetFileNameWithoutExtension(source) + "_HL" + Path.GetExtension(source);
                ctl._sourceMouseover = Path.GetDirectoryName(source) + "\\" + Path.GetFileNameWithoutExtension(source) + "_MO" + Path.GetExtension(source);

                // IsHighlighted may already be true before Source arrives, and applying it here
                // gives the same result whichever of the two properties XAML sets first.
                if (ctl.IsHighlighted)
                {
                    ctl.SVGImageElement.UriSource = SVGImageCache.Get(ctl._sourceHighlighted) ?? ctl.SVGImageElement.UriSource;
                    ctl.ButtonText.Foreground = ctl.TextColorHighlighted;
                }
                else
                {
                    ctl.SVGImageElement.UriSource = SVGImageCache.Get(ctl.Source) ?? ctl.SVGImageElement.UriSource;
                    ctl.ButtonText.Foreground = ctl.TextColor;
                }
            }
        }

        #endregion

        #region Width

        /// <summary>
        /// Sizes only the image element, not the whole control; the default of 0 does not run the
        /// callback, so the image keeps its XAML width until this is set.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(SVGTextButton), new PropertyMetadata((double)0, WidthPropertyChanged));

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        private static void WidthPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                SVGTextButton ctl = (SVGTextButton)sender;
                ctl.SVGImageElement.Width = (double)e.NewValue;
            }
        }

        #endregion

        #region Height

        /// <summary>
        /// Like Width, this only drives the image element's height.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(SVGTextButton), new PropertyMetadata((double)0, HeightPropertyChanged));

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        private static void HeightPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                SVGTextButton ctl = (SVGTextButton)sender;
                ctl.SVGImageElement.Height = (double)e.NewValue;
            }
        }

        #endregion

        #region IsHighlighted

        public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(SVGTextButton), new PropertyMetadata(false, IsHighlightedPropertyChanged));

        public bool IsHighlighted
        {
            get { return (bool)GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }

        /// <summary>
        /// Turning highlight on needs the derived highlighted path and turning it off needs Source,
        /// so before Source is set the change is only stored and the Source callback applies it
        /// later. Neither branch checks whether the mouse is over the control, so a change during
        /// hover replaces the mouse-over look until the next leave.
        /// </summary>
        private static void IsHighlightedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                SVGTextButton ctl = (SVGTextButton)sender;

                if ((bool)e.NewValue == true)
                {
                    if (!string.IsNullOrWhiteSpace(ctl._sourceHighlighted))
                    {
                        ctl.SVGImageElement.UriSource = SVGImageCache.Get(ctl._sourceHighlighted) ?? ctl.SVGImageElement.UriSource;
                        ctl.ButtonText.Foreground = ctl.TextColorHighlighted;
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(ctl.Source))
                    {
                        ctl.SVGImageElement.UriSource = SVGImageCache.Get(ctl.Source) ?? ctl.SVGImageElement.UriSource;
                        ctl.ButtonText.Foreground = ctl.TextColor;
                    }
                }
            }
        }

        #endregion

        #region DistanceIconText

        public static readonly DependencyProperty DistanceIconTextProperty = DependencyProperty.Register("DistanceIconText", typeof(double), typeof(SVGTextButton), new PropertyMetadata((double)0, DistanceIconTextPropertyChanged));

        public double DistanceIconText
        {
            get { return (double)GetValue(DistanceIconTextProperty); }
            set { SetValue(DistanceIconTextProperty, value); }
        }

        /// <summary>
        /// Uses the value as the text's top margin, sets the left margin to 0 and keeps the right
        /// and bottom margins; Thickness is a struct, so it is copied, edited and assigned back.
        /// </summary>
        private static void DistanceIconTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SVGTextButton ctl = (SVGTextButton)sender;
            Thickness Thickness = ctl.ButtonText.Margin;
            Thickness.Top = (double)e.NewValue;
            Thickness.Left = 0;
            ctl.ButtonText.Margin = Thickness;

        }

        #endregion

        #region TextColorMouseOver

        /// <summary>
        /// Only the mouse enter handler applies this brush; the change callback does nothing, so a
        /// new value shows at the next hover.
        /// </summary>
        public static readonly DependencyProperty TextColorMouseoverProperty = DependencyProperty.Register("TextColorMouseover", typeof(Brush), typeof(SVGTextButton), new PropertyMetadata(new SolidColorBrush(Colors.White), TextColorMouseoverPropertyChanged));

        public Brush TextColorMouseover
        {
            get { return (Brush)GetValue(TextColorMouseoverProperty); }
            set { SetValue(TextColorMouseoverProperty, value); }
        }

        private static void TextColorMouseoverPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #region TextColorHighLighted

        /// <summary>
        /// Read only when the control switches to its highlighted look, so changing it while
        /// highlighted shows nothing until the next switch.
        /// </summary>
        public static readonly DependencyProperty TextColorHighlightedProperty = DependencyProperty.Register("TextColorHighlighted", typeof(Brush), typeof(SVGTextButton), new PropertyMetadata(new SolidColorBrush(Colors.White), TextColorHighlightedChanged));

        public Brush TextColorHighlighted
        {
            get { return (Brush)GetValue(TextColorHighlightedProperty); }
            set { SetValue(TextColorHighlightedProperty, value); }
        }

        private static void TextColorHighlightedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #region TextColor

        public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register("TextColor", typeof(Brush), typeof(SVGTextButton), new PropertyMetadata(new SolidColorBrush(Colors.White), TextColorPropertyChanged));

        public Brush TextColor
        {
            get { return (Brush)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// Applies the new brush at once, whatever the highlight or hover state, and overrides the
        /// current text colour until the next state change.
        /// </summary>
        private static void TextColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((SVGTextButton)sender).ButtonText.Foreground = (Brush)e.NewValue;
        }

        #endregion

        #region Text

        /// <summary>
        /// Plain CLR property passed straight to the text block, so it cannot be a binding target.
        /// </summary>
        public string Text { get { return ButtonText.Text; } set { ButtonText.Text = value; } }

        #endregion

        #region TextSize


        /// <summary>
        /// The default of 10 never reaches the text block, because the callback runs only on an
        /// actual change, so the XAML font size holds until TextSize is set.
        /// </summary>
        public static readonly DependencyProperty TextSizeProperty = DependencyProperty.Register("TextSize", typeof(double), typeof(SVGTextButton), new PropertyMetadata((double)10, TextSizePropertyChanged));

        public double TextSize
        {
            get { return (double)GetValue(TextSizeProperty); }
            set { SetValue(TextSizeProperty, value); }
        }


        private static void TextSizePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((SVGTextButton)sender).ButtonText.FontSize = (double)e.NewValue;
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Does nothing before Source is set, since the mouse-over path is derived there.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(_sourceMouseover))
            {
                this.SVGImageElement.UriSource = SVGImageCache.Get(this._sourceMouseover) ?? this.SVGImageElement.UriSource;
                this.ButtonText.Foreground = this.TextColorMouseover;
            }
        }

        /// <summary>
        /// Restores whichever look IsHighlighted currently asks for, the highlighted one or the
        /// normal one.
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.IsHighlighted)
            {
                if (!string.IsNullOrWhiteSpace(this._sourceHighlighted))
                {
                    this.SVGImageElement.UriSource = SVGImageCache.Get(this._sourceHighlighted) ?? this.SVGImageElement.UriSource;
                    this.ButtonText.Foreground = this.TextColorHighlighted;
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(this.Source))
                {
                    this.SVGImageElement.UriSource = SVGImageCache.Get(this.Source) ?? this.SVGImageElement.UriSource;
                    this.ButtonText.Foreground = this.TextColor;
                }
            }
        }

        /// <summary>
        /// Capturing the mouse makes the matching button-up reach this control even when the
        /// pointer is released outside it.
        /// </summary>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isMouseOverDown = true;
            CaptureMouse();
        }

        /// <summary>
        /// Capture is released first, and then IsMouseOver decides the outcome: a release outside
        /// the control drops the press, and a release over it after a recorded press becomes a
        /// Click.
        /// </summary>
        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();

            if (!IsMouseOver)
            {
                _isMouseOverDown = false;
                return;
            }
            else
            {
                if (IsMouseOver == true && _isMouseOverDown == true)
                {
                    _isMouseOverDown = false;
                    if (Click != null)
                        Click(sender, new AppButtonClickedEventArgs());
                }
            }
        }
    }

    #endregion Event Handling
}
