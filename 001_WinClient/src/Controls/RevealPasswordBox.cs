/*
 * Password field control whose template provides a PasswordBox, a plain TextBox and a
 * ToggleButton, which OnApplyTemplate finds by name. When IsPasswordSaved becomes true, a
 * per-instance pseudo password is written through HiddenPassword into Password. The field then
 * looks filled even though the saved value is never loaded. Every change of Password recomputes
 * IsPseudoPasswordPresent and CanRevealPassword, and an empty value also clears both editors.
 * Unchecking the toggle copies the TextBox text into HiddenPassword, which forwards it to
 * Password. Dispose detaches the handlers that OnApplyTemplate attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace WinClient.Controls
{
    /// <summary>
    /// Named parts the control template should provide. Because of the as casts, a part that is
    /// missing or of another type leaves its property null, and the matching Create method skips
    /// wiring it.
    /// </summary>
    [TemplatePart(Name = PartEditor, Type = typeof(PasswordBox))]
    [TemplatePart(Name = PartEditorReveal, Type = typeof(TextBox))]
    [TemplatePart(Name = PartToggleReveal, Type = typeof(ToggleButton))]
    public class RevealPasswordBox : Control, IDisposable
    {
        private const string PartEditor = "PART_Editor";
        private const string PartEditorReveal = "PART_EditorReveal";
        private const string PartToggleReveal = "PART_ToggleReveal";

        /// <summary>
        /// Binds two-way and updates its source on every change. A bound view model therefore
        /// receives each value as soon as it is set, including the pseudo password, and can check
        /// IsPseudoPasswordPresent to tell the two apart.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(RevealPasswordBox), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged, null, false, UpdateSourceTrigger.PropertyChanged));
        public static readonly DependencyProperty IsPasswordSavedProperty = DependencyProperty.Register("IsPasswordSaved", typeof(bool), typeof(RevealPasswordBox), new FrameworkPropertyMetadata(false, OnIsPasswordSavedChanged));
        /// <summary>
        /// Private relay property that OnHiddenPasswordChanged forwards to Password. WPF raises the
        /// callback only when the value actually changes, so writing the current value again does
        /// nothing.
        /// </summary>
        private static readonly DependencyProperty HiddenPasswordProperty = DependencyProperty.Register("HiddenPassword", typeof(string), typeof(RevealPasswordBox), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnHiddenPasswordChanged, null, false, UpdateSourceTrigger.PropertyChanged));
        /// <summary>
        /// Read-only from outside; only the private setter can change it, through this key.
        /// </summary>
        private static readonly DependencyPropertyKey CanRevealPasswordPropertyKey = DependencyProperty.RegisterReadOnly("CanRevealPassword", typeof(bool), typeof(RevealPasswordBox), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty CanRevealPasswordProperty = CanRevealPasswordPropertyKey.DependencyProperty;
        public static readonly DependencyProperty IsPseudoPasswordPresentProperty = DependencyProperty.Register("IsPseudoPasswordPresent", typeof(bool), typeof(RevealPasswordBox), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Seven hex digits taken from the start of a new GUID's string form, so the value differs
        /// for each control instance; it is used as the visible value while a password is saved.
        /// </summary>
        private readonly string _pseudoPassword = Guid.NewGuid().ToString().Substring(0, 7);

        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RevealPasswordBox)d).OnPasswordChanged((string)e.NewValue);
        }

        private void OnPasswordChanged(string password)
        {
            // Clearing empties the editors and resets IsPseudoPasswordPresent and
            // CanRevealPassword.
            if (string.IsNullOrEmpty(password))
            {
                IsPseudoPasswordPresent = false;
                CanRevealPassword = false;
                if (Editor != null)
                {
                    Editor.Password = string.Empty;
                }
                if (EditorReveal != null)
                {
                    EditorReveal.Text = string.Empty;
                }
            }
            else
            {
                // Example: after IsPasswordSaved is set true, Password equals _pseudoPassword, so
                // IsPseudoPasswordPresent becomes true and CanRevealPassword false. As soon as
                // Password holds any other non-empty text, both flags flip.
                var isPseudoPasswordPresent = password.Equals(_pseudoPassword);
                IsPseudoPasswordPresent = isPseudoPasswordPresent;
                CanRevealPassword = !string.IsNullOrEmpty(password) && !isPseudoPasswordPresent;
            }
        }

        public bool IsPasswordSaved
        {
            get { return (bool)GetValue(IsPasswordSavedProperty); }
            set { SetValue(IsPasswordSavedProperty, value); }
        }

        private static void OnIsPasswordSavedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RevealPasswordBox)d).OnIsPasswordSavedChanged((bool)e.NewValue);
        }

        private void OnIsPasswordSavedChanged(bool isPasswordSaved)
        {
            // The assignment runs right to left. HiddenPassword is set first, and its callback
            // already copies the value into Password, so the outer Password assignment changes
            // nothing and raises no second callback. Setting false writes the empty string, which
            // clears both editors and both flags in OnPasswordChanged.
            Password = HiddenPassword = isPasswordSaved ? _pseudoPassword : string.Empty;
        }

        private string HiddenPassword
        {
            get { return (string)GetValue(HiddenPasswordProperty); }
            set { SetValue(HiddenPasswordProperty, value); }
        }

        private static void OnHiddenPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RevealPasswordBox)d).OnHiddenPasswordChanged((string)e.NewValue);
        }

        private void OnHiddenPasswordChanged(string hiddenPassword)
        {
            Password = hiddenPassword;
        }

        private bool CanRevealPassword
        {
            get { return (bool)GetValue(CanRevealPasswordProperty); }
            set { SetValue(CanRevealPasswordPropertyKey, value); }
        }

        public bool IsPseudoPasswordPresent
        {
            get { return (bool)GetValue(IsPseudoPasswordPresentProperty); }
            set { SetValue(IsPseudoPasswordPresentProperty, value); }
        }

        private PasswordBox Editor { get; set; }

        private TextBox EditorReveal { get; set; }

        private ToggleButton ToggleReveal { get; set; }

        static RevealPasswordBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RevealPasswordBox), new FrameworkPropertyMetadata(typeof(RevealPasswordBox)));
        }

        /// <summary>
        /// Each template application looks the parts up again in the current Template and stores
        /// them in Editor, EditorReveal and ToggleReveal.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            CreateEditor();
            CreateEditorReveal();
            CreateRevealToggle();
        }

        private void CreateEditor()
        {
            Editor = Template.FindName(PartEditor, this) as PasswordBox;

            if (Editor == null) { return; }

            Editor.GotMouseCapture += OnEditorGotMouseCapture;
            Editor.LostMouseCapture += OnEditorLostMouseCapture;
            Editor.GotKeyboardFocus += OnEditorGotKeyboardFocus;
        }

        private void CreateEditorReveal()
        {
            EditorReveal = Template.FindName(PartEditorReveal, this) as TextBox;
        }

        private void CreateRevealToggle()
        {
            ToggleReveal = Template.FindName(PartToggleReveal, this) as ToggleButton;

            if (ToggleReveal == null) { return; }

            ToggleReveal.Unchecked += OnToggleRevealUnchecked;
        }

        /// <summary>
        /// Selecting everything on mouse capture, on its release and on keyboard focus means the
        /// next keystroke replaces the whole content, such as the pseudo password, instead of
        /// adding to it.
        /// </summary>
        private void OnEditorGotMouseCapture(object sender, MouseEventArgs e)
        {
            Editor.SelectAll();
        }

        private void OnEditorLostMouseCapture(object sender, MouseEventArgs e)
        {
            Editor.SelectAll();
        }

        private void OnEditorGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Editor.SelectAll();
        }

        /// <summary>
        /// Requires EditorReveal from the template. The revealed text goes to HiddenPassword, and
        /// from there to Password, when the toggle is unchecked.
        /// </summary>
        private void OnToggleRevealUnchecked(object sender, RoutedEventArgs e)
        {
            HiddenPassword = EditorReveal.Text;
        }

        /// <summary>
        /// Expects PART_Editor and PART_ToggleReveal to have been found, since both are
        /// dereferenced directly. It only detaches handlers and leaves Password unchanged.
        /// </summary>
        public void Dispose()
        {
            Editor.GotMouseCapture -= OnEditorGotMouseCapture;
            Editor.LostMouseCapture -= OnEditorLostMouseCapture;
            Editor.GotKeyboardFocus -= OnEditorGotKeyboardFocus;
            ToggleReveal.Unchecked -= OnToggleRevealUnchecked;

            GC.SuppressFinalize(this);
        }
    }
}
