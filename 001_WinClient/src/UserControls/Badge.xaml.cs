/*
 * Shows a sized shape with a text label on top, driven by five dependency properties whose change
 * callbacks copy each new value straight into the XAML elements `shape` and `text`. WPF runs these
 * callbacks only when a value actually changes, so until a property is set to something other than
 * its registered default, the element keeps whatever its XAML declares. Size is the one callback
 * that does more than copy: it squares the shape and shrinks the font when the badge gets smaller.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WinClient.UserControls
{
	/// <summary>
	/// Interaction logic for Badge.xaml
	/// </summary>
	public partial class Badge : UserControl
	{
		/// <summary>
		/// Each default brush is created once and shared by every Badge that doesn't set its own.
		/// </summary>
		public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register("BorderColor", typeof(Brush), typeof(Badge), new PropertyMetadata(new SolidColorBrush(Colors.DarkOrange), BorderColorPropertyChanged));
		public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor", typeof(Brush), typeof(Badge), new PropertyMetadata(new SolidColorBrush(Colors.DarkOrange), FillColorPropertyChanged));
		public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register("TextColor", typeof(Brush), typeof(Badge), new PropertyMetadata(new SolidColorBrush(Colors.DarkOrange), TextColorPropertyChanged));
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Badge), new PropertyMetadata("-99", TextPropertyChanged));
		/// <summary>
		/// The default of 0 never reaches the callback, so the shape keeps its XAML size until Size
		/// is given another value.
		/// </summary>
		public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(double), typeof(Badge), new PropertyMetadata(0d, SizePropertyChanged));

		public Badge()
		{
			InitializeComponent();
		}

		public Brush BorderColor
		{
			get => (Brush)GetValue(BorderColorProperty);
			set => SetValue(BorderColorProperty, value);
		}

		private static void BorderColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// The callback is registered only for Badge, so the sender cast holds.
			var oSender = (Badge)sender;
			((Shape)oSender.shape).Stroke = (Brush)e.NewValue;
		}

		public Brush FillColor
		{
			get => (Brush)GetValue(FillColorProperty);
			set => SetValue(FillColorProperty, value);
		}

		private static void FillColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var oSender = (Badge)sender;
			((Shape)oSender.shape).Fill = (Brush)e.NewValue;
		}

		public Brush TextColor
		{
			get => (Brush)GetValue(TextColorProperty);
			set => SetValue(TextColorProperty, value);
		}

		private static void TextColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var oSender = (Badge)sender;
			oSender.text.Foreground = (Brush)e.NewValue;
		}

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		private static void TextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var oSender = (Badge)sender;
			oSender.text.Text = (string)e.NewValue;
		}

		public double Size
		{
			get => (double)GetValue(SizeProperty);
			set => SetValue(SizeProperty, value);
		}

		private static void SizePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var oSender = (Badge)sender;
			var newValue = (double)e.NewValue;
			var oldFontSize = oSender.text.FontSize;
			// The font shrinks only when the new size is below the shape's current width; growing
			// the badge leaves the font unchanged.
			if (newValue < ((Shape)oSender.shape).Width)
			{
				// The font drops by a quarter of the width lost, e.g. width 40 with new size 24
				// gives diff 4, so a font size of 16 becomes 12.
				var diff = (((Shape)oSender.shape).Width - newValue) / 4;
				oSender.text.FontSize = oldFontSize - diff;
			}
			((Shape)oSender.shape).Width = newValue;
			((Shape)oSender.shape).Height = newValue;
		}
	}
}
