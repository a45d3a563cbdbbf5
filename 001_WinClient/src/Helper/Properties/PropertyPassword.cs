/*
 * Makes PasswordBox.Password bindable through attached properties. BindPassword opts a box in and
 * hooks PasswordChanged. BoundPassword holds the string a binding sees. The private
 * UpdatingPassword flag marks changes that start in the box. When the user types,
 * HandlePasswordChanged raises the flag, copies Password into BoundPassword and then clears the
 * flag. Because the flag is set, OnBoundPasswordChanged does not write the same value back into
 * the box.
 */
using System.Windows;
using System.Windows.Controls;

namespace WinClient.Helper.Properties
{
    public static class PropertyPassword
    {
	    /// <summary>
	    /// Bindable string. Its change callback pushes new values into the box only when
	    /// BindPassword is true.
	    /// </summary>
	    public static readonly DependencyProperty BoundPassword = DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PropertyPassword), new PropertyMetadata(null, OnBoundPasswordChanged));
	    public static void SetBoundPassword(DependencyObject dependencyObject, string value) => dependencyObject.SetValue(BoundPassword, value);
	    public static string GetBoundPassword(DependencyObject dependencyObject) => (string) dependencyObject.GetValue(BoundPassword);
	    private static void OnBoundPasswordChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
	    {
		    if (dependencyObject is not PasswordBox passwordBox) return;
            
		    // With BindPassword false, values set on BoundPassword never reach the box.
		    if (!GetBindPassword(dependencyObject)) return;

		    // Einmal die Bindungsveränderung abfangen
		    passwordBox.PasswordChanged -= HandlePasswordChanged;

		    // This assignment would raise PasswordChanged, so the handler is detached first and
		    // reattached afterwards to keep it from feeding the value back.
		    var newPassword = (string)e.NewValue;

		    // Skipped while the change starts in the box itself, so the box is not overwritten
		    // while the user types.
		    if (!GetUpdatingPassword(passwordBox))
			    passwordBox.Password = newPassword;

		    // Neues Event zuweisen
		    passwordBox.PasswordChanged += HandlePasswordChanged;
	    }
	    
	    
		/// <summary>
		/// Opt-in switch whose callback subscribes and unsubscribes HandlePasswordChanged as the
		/// value flips.
		/// </summary>
		public static readonly DependencyProperty BindPassword = DependencyProperty.RegisterAttached("BindPassword", typeof(bool), typeof(PropertyPassword), new PropertyMetadata(false, OnBindPasswordChanged));
	    public static void SetBindPassword(DependencyObject dependencyObject, bool value) => dependencyObject.SetValue(BindPassword, value);
	    public static bool GetBindPassword(DependencyObject dependencyObject) => (bool) dependencyObject.GetValue(BindPassword);
		    
	    private static void OnBindPasswordChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
	    {
		    if (dependencyObject is not PasswordBox passwordBox) return;
		    
		    // Detaching only when previously bound, and attaching only when now bound, keeps at
		    // most one subscription. For example, false to true adds one and true to false removes
		    // it.
		    bool wasBound = (bool)(e.OldValue);
		    bool needToBind = (bool)(e.NewValue);

		    if (wasBound)
			    passwordBox.PasswordChanged -= HandlePasswordChanged;

		    if (needToBind)
			    passwordBox.PasswordChanged += HandlePasswordChanged;
	    }
	    
		
		/// <summary>
		/// Private reentrancy flag, set only around the write in HandlePasswordChanged.
		/// </summary>
		private static readonly DependencyProperty UpdatingPassword = DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(PropertyPassword),new PropertyMetadata(false));
		
		private static bool GetUpdatingPassword(DependencyObject dependencyObject) => (bool)dependencyObject.GetValue(UpdatingPassword);
		private static void SetUpdatingPassword(DependencyObject dependencyObject, bool value) => dependencyObject.SetValue(UpdatingPassword, value);
	    /// <summary>
	    /// Runs on each PasswordChanged of an opted-in box. The flag must be raised before
	    /// SetBoundPassword and cleared after it.
	    /// </summary>
	    private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
	    {
		    if (sender is not PasswordBox passwordBox) return;
		    
		    // Aktualisierungsvorgang flaggen
		    SetUpdatingPassword(passwordBox, true);

		    // Behind property an neues Passwort binden
		    SetBoundPassword(passwordBox, passwordBox.Password);

		    // Aktualisierung beenden
		    SetUpdatingPassword(passwordBox, false);
	    }
    }
}
