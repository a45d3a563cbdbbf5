/*
 * A square WPF button for a phone line that resizes its inner parts from one Size value and
 * recolours them from dependency properties. Size treats 100 as the reference width, so each fixed
 * offset, thickness and font size is multiplied by value/100. IconColor and HighlightColor are
 * cached in fields when they change, so IconPropertyChanged can repaint a newly loaded icon Path
 * and the marker whichever property is set first. State is turned into the stroke brush of the top
 * status shape through a converter that returns a colour string.
 */
using System;
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

using QUAROZO.Domain.Models.Phone;

using WinClient.Converter;


namespace WinClient.UserControls
{
    /// <summary>
    /// Interaktionslogik für LineButton.xaml
    /// </summary>
    public partial class LineButton : UserControl
    {
        /// <summary>
        /// One converter instance serves every state change; its string output is parsed into a
        /// brush by GetBrushFromConverter.
        /// </summary>
        private LineStateColorConverter _stateColorConverter = new();

        /// <summary>
        /// Stays null until IconColor actually changes, because WPF does not run the changed
        /// callback for the default value. An icon loaded before that keeps the fill from its
        /// resource.
        /// </summary>
        private Brush? _cachedIconColor;
        private Brush? _cachedHighlightColor;

        #region Callback Converter

        /// <summary>
        /// The converter gets no target type, parameter or culture, so it must work from the state
        /// alone. Its result is cast to string and parsed by BrushConverter, and a string that
        /// cannot be parsed raises an exception.
        /// </summary>
        private Brush GetBrushFromConverter(IValueConverter converter, CallStateType state)
        {
            var htmlColor = (string)converter.Convert(state, null, null, null);

            return (SolidColorBrush)new BrushConverter().ConvertFromString(htmlColor);
        }

        #endregion

        #region Ctor

        public LineButton()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The getter reads the inner button's Width, which the setter never assigns, so it can
        /// differ from the last value set.
        /// </summary>
        public double Size
        {
            get { return this.button.Width; }
            set
            {
                this.Width = value;
                this.Height = value;

                // Worked example: value 200 gives font size 52, a 100 by 100 icon and a stroke
                // thickness of 30.
                this.Linenumber.FontSize = 26.0 * (value / 100.0);

                this.Marker.Width = value;
                this.Marker.Height = value;

                this.ButtonIcon.Width = 50.0 * (value / 100.0);
                this.ButtonIcon.Height = 50.0 * (value / 100.0);

                this.StatusTop.Width = value;
                this.StatusTop.Height = value;
                // The clip keeps only the top quarter of StatusTop, so only the upper band of the
                // stroke shows; value 80 gives Rect(0, 0, 80, 20).
                this.StatusClippingTop.Rect = new Rect(0.0 * (value / 100.0),
                                                       0.0,
                                                       100.0 * (value / 100.0),
                                                       25.0 * (value / 100.0));

                this.StatusTop.StrokeThickness = 15.0 * (value / 100.0);

                // At value 100 the icon margin is (-20, 10, 0, 0) and the number margin is (25,
                // -10, 0, 0), which moves the icon left and down and the number right and up.
                this.ButtonIcon.Margin = new Thickness(-20.0 * (value / 100.0), 10.0 * (value / 100.0), 0.0 * (value / 100.0), 0.0 * (value / 100.0));
                this.Linenumber.Margin = new Thickness(25.0 * (value / 100.0), -10.0 * (value / 100.0), 0.0 * (value / 100.0), 0.0 * (value / 100.0));
            }
        }

        /// <summary>
        /// A plain CLR property over the Linenumber text, so it cannot be the target of a binding.
        /// </summary>
        public String Text
        {
            get { return Linenumber.Text; }
            set { Linenumber.Text = value; }
        }

        #region IconColor

        public static readonly DependencyProperty IconColorProperty = DependencyProperty.Register(
            nameof(IconColor), typeof(Brush), typeof(LineButton), new PropertyMetadata(new SolidColorBrush(Colors.White), IconColorPropertyChanged));

        public Brush IconColor
        {
            get { return (Brush)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }

        /// <summary>
        /// The cast throws if the container holds an element that is not a Path; when there is no
        /// icon yet, only the cache is updated.
        /// </summary>
        private static void IconColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var @this = (LineButton)sender;

            @this._cachedIconColor = (Brush)e.NewValue;

            var path = (Path)@this.iconContainer.Child;
            if (path != null)
            {
                path.Fill = (Brush)e.NewValue;
            }
        }

        #endregion

        #region HighlightColor

        public static readonly DependencyProperty HighlightColorProperty = DependencyProperty.Register(
            nameof(HighlightColor), typeof(Brush), typeof(LineButton), new PropertyMetadata(new SolidColorBrush(Colors.White), HighlightColorPropertyChanged));

        public Brush HighlightColor
        {
            get { return (Brush)GetValue(HighlightColorProperty); }
            set { SetValue(HighlightColorProperty, value); }
        }

        private static void HighlightColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var @this = (LineButton)sender;

            @this._cachedHighlightColor = (Brush)e.NewValue;

            // The cached value is applied to the marker again whenever a new icon is loaded.
            @this.Marker.Fill = (Brush)e.NewValue;
        }

        #endregion

        #region Icon

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(string), typeof(LineButton), new PropertyMetadata(String.Empty, IconPropertyChanged));

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        private static void IconPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var @this = (LineButton)sender;

            // The icon name is a resource key looked up from this control outward; when no
            // resource matches, the current icon is left unchanged. A resource that is not a Path
            // throws on the cast. A copy of the resource becomes the child, so each control has its
            // own Path.
            var path = (Path)@this.TryFindResource((string)e.NewValue);
            if (path != null)
            {
                // Without the copy, a second button showing the same icon would give the same Path
                // a second parent, which WPF rejects.
                path = (Path)XamlReader.Parse(XamlWriter.Save(path));
                @this.iconContainer.Child = path;

                // The cached icon colour replaces the fill defined in the resource.
                if (@this._cachedIconColor != null)
                {
                    path.Fill = @this._cachedIconColor;
                }

                // The highlight colour belongs to the marker, so the icon keeps the icon colour
                // whatever order the properties are set in.
                if (@this._cachedHighlightColor != null)
                {
                    @this.Marker.Fill = @this._cachedHighlightColor;
                }
            }
        }

        #endregion

        #region State

        /// <summary>
        /// The changed callback does not run for the default enum value, so StatusTop keeps its
        /// XAML stroke until State first changes.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            nameof(State), typeof(CallStateType), typeof(LineButton), new PropertyMetadata(default(CallStateType), StatePropertyChanged));

        public CallStateType State
        {
            get { return (CallStateType)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        private static void StatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var @this = (LineButton)sender;

            var statusColor = @this.GetBrushFromConverter(@this._stateColorConverter, (CallStateType)e.NewValue);

            @this.StatusTop.Stroke = statusColor;
        }

        #endregion

        #endregion

    }
}
