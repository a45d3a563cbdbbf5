/*
 * Declares two attached properties that any element can carry for templates or styles to read: a
 * Suffix string, null by default, and a ShowSuffix flag, false by default. Neither has a change
 * callback, so setting them only stores the value.
 */
using System.Windows;

namespace WinClient.Helper.Properties
{
    public static class CheckBoxProperties
    {
		/// <summary>
		/// Default null, so a template reading Suffix must handle the unset case.
		/// </summary>
		public static readonly DependencyProperty SuffixProperty = DependencyProperty.RegisterAttached("Suffix", typeof(string), typeof(CheckBoxProperties), new FrameworkPropertyMetadata(null));
	    public static void SetSuffix(DependencyObject dependencyObject, string value) => dependencyObject.SetValue(SuffixProperty, value);
	    public static string GetSuffix(DependencyObject dependencyObject) => (string)dependencyObject.GetValue(SuffixProperty);

	    /// <summary>
	    /// Default false, so a suffix stays off unless an element sets this.
	    /// </summary>
	    public static readonly DependencyProperty ShowSuffixProperty = DependencyProperty.RegisterAttached("ShowSuffix", typeof(bool), typeof(CheckBoxProperties), new FrameworkPropertyMetadata(false));
	    public static void SetShowSuffix(DependencyObject dependencyObject, bool value) => dependencyObject.SetValue(ShowSuffixProperty, value);
	    public static bool GetShowSuffix(DependencyObject dependencyObject) => (bool)dependencyObject.GetValue(ShowSuffixProperty);
    }
}
