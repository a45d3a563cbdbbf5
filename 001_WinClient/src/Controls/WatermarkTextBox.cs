/*
 * TextBox subclass that carries watermark appearance settings and a corner radius as dependency
 * properties for the default style, which the static constructor keys to this type. On every text
 * change it keeps the read-only HasText flag in step with Text, so styles can trigger on it. When
 * the box accepts returns and InvertAcceptsReturn is set, plain Enter goes to access key handling
 * instead of inserting a line, while Shift+Enter still inserts one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WinClient.Controls
{
    /// <summary>
    /// Multzeiliges TextBox mit Watermark
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(string), typeof(WatermarkTextBox));

        public static readonly DependencyProperty WatermarkOpacityProperty = DependencyProperty.Register("WatermarkOpacity", typeof(double), typeof(WatermarkTextBox), new FrameworkPropertyMetadata(1.0));

        public static readonly DependencyProperty WatermarkFontSizeProperty = DependencyProperty.Register("WatermarkFontSize", typeof(double), typeof(WatermarkTextBox), new FrameworkPropertyMetadata(14.0));

        public static readonly DependencyProperty WatermarkFontStyleProperty = DependencyProperty.Register("WatermarkFontStyle", typeof(FontStyle), typeof(WatermarkTextBox), new FrameworkPropertyMetadata(FontStyles.Normal));

        public static readonly DependencyProperty WatermarkBrushProperty = DependencyProperty.Register("WatermarkBrush", typeof(Brush), typeof(WatermarkTextBox), new FrameworkPropertyMetadata(Brushes.White));

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(WatermarkTextBox), new FrameworkPropertyMetadata(new CornerRadius(5)));

        public static readonly DependencyProperty InvertAcceptsReturnProperty = DependencyProperty.Register("InvertAcceptsReturn", typeof(bool), typeof(WatermarkTextBox), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Registered read-only, so only the private HasText setter can change it; bindings and
        /// outside code can only read it.
        /// </summary>
        private static readonly DependencyPropertyKey HasTextPropertyKey = DependencyProperty.RegisterReadOnly("HasText", typeof(bool), typeof(WatermarkTextBox), new PropertyMetadata(false));

        public string Watermark
        {
            get { return (string)this.GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public double WatermarkOpacity
        {
            get { return (double)this.GetValue(WatermarkOpacityProperty); }
            set { this.SetValue(WatermarkOpacityProperty, value); }
        }

        public double WatermarkFontSize
        {
            get { return (double)this.GetValue(WatermarkFontSizeProperty); }
            set { this.SetValue(WatermarkFontSizeProperty, value); }
        }

        public FontStyle WatermarkFontStyle
        {
            get { return (FontStyle)this.GetValue(WatermarkFontStyleProperty); }
            set { this.SetValue(WatermarkFontStyleProperty, value); }
        }

        public Brush WatermarkBrush
        {
            get { return (Brush)this.GetValue(WatermarkBrushProperty); }
            set { this.SetValue(WatermarkBrushProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)this.GetValue(CornerRadiusProperty); }
            set { this.SetValue(CornerRadiusProperty, value); }
        }


        public bool InvertAcceptsReturn
        {
            get { return (bool)GetValue(InvertAcceptsReturnProperty); }
            set { this.SetValue(InvertAcceptsReturnProperty, value); }
        }

        public bool HasText
        {
            get { return (bool)GetValue(HasTextPropertyKey.DependencyProperty); }
            private set { this.SetValue(HasTextPropertyKey, value); }
        }

        static WatermarkTextBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(WatermarkTextBox), new FrameworkPropertyMetadata(typeof(WatermarkTextBox)));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            // Runs after the base handler for every text change, including programmatic ones. For
            // example, clearing the text from "abc" to "" sets HasText to false.
            this.HasText = this.Text.Length != 0;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Wenn Multi-Line, dann steht der Wert in AcceptsReturn auf True (scheinbar auch bei IsReadOnly), wobei beim Drücken der Entertaste
            // immer eine neue Zeile im Textfeld erzeugt wird. Mittels dieser Methode kann AcceptsReturn bei Entertaste auf "False" gestellt werden.
            if (AcceptsReturn && InvertAcceptsReturn)
            {
                // Applies only when both flags are true; a box without AcceptsReturn, or with
                // InvertAcceptsReturn false, keeps the default Enter handling.
                InvertEnterKey(e);
            }

            // Default-Tastaturbehandlung
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Wenn Multi-Line, dann steht der Wert in AcceptsReturn auf True, wobei beim Drücken der Entertaste immer eine neue Zeile im Textfeld 
        /// erzeugt wird. Wir möchrn aber, dass nur eine neue Zeile erzeugt wird, wenn Enter in Verbindung mit Shift-Taste gedrückt wird.
        /// </summary>
        private void InvertEnterKey(KeyEventArgs e)
        {
            // Key.Return and Key.Enter are the same WPF key value. The Shift test is an exact
            // match, so Ctrl+Shift+Enter is not Shift alone and is handled like plain Enter. Plain
            // Enter is passed to AccessKeyManager as the "\r" access key, which WPF uses to reach
            // a button with IsDefault set. Marking the event handled then stops the TextBox from
            // inserting a new line.
            if (e.Key != Key.Return)
            {
                // Nix drücken.
                return;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                // Shift + Enter !
                return;
            }

            // Sonst ...
            AccessKeyManager.ProcessKey(e.InputSource, "\r", false);

            // ... Event behandelt.
            e.Handled = true;
        }
    }
}
