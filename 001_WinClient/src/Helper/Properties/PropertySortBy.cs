/*
 * Declares one attached property that stores a SortByProperty on any element, defaulting to
 * SortByProperty.Name. It has no change callback; other code reads it with GetProperty.
 */
using System.Windows;

using WinClient.Model.Other;

namespace WinClient.Helper.Properties
{
    public static class PropertySortBy
    {
		public static readonly DependencyProperty PropertyProperty = DependencyProperty.RegisterAttached("Property", typeof(SortByProperty), typeof(PropertySortBy), new FrameworkPropertyMetadata(SortByProperty.Name));
	    public static void SetProperty(DependencyObject dependencyObject, SortByProperty value) => dependencyObject.SetValue(PropertyProperty, value);
	    public static SortByProperty GetProperty(DependencyObject dependencyObject) => (SortByProperty)dependencyObject.GetValue(PropertyProperty);
    }
}
