/*
 * Draws a clickable category row: a Grid named `button` holding an SVG icon, a text label and a
 * marker shape named `activeMarker`. Pointer enter and leave swap the row background between
 * HighlightColor and BackgroundColor, and the marker follows the same colours so it blends in
 * unless ActivationState is Active, in which case it keeps ActiveMarkerColor. HighlightColor and
 * ActiveMarkerColor are only read when the pointer moves in or out or the state changes, so a new
 * value shows up at the next such event. Any mouse press on the row raises Click.
 */
using static WinClient.Tools.SettingTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WinClient.Model.Events;

namespace WinClient.UserControls
{
	/// <summary>
	/// Interaction logic for CategoryButton.xaml
	/// </summary>
	public partial class CategoryButton : UserControl
	{
		/// <summary>
		/// Raised on mouse press rather than release; the event args carry no data about which
		/// button was pressed.
		/// </summary>
		public event AppButtonClickedEventHandler Click;

		public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(string), typeof(CategoryButton), new PropertyMetadata("", IconPropertyChanged));
		/// <summary>
		/// The default of Inactive doesn't run the callback, so the marker shows its XAML fill
		/// until the state is first changed.
		/// </summary>
		public static readonly DependencyProperty ActivationStateProperty = DependencyProperty.Register("ActivationState", typeof(SettingRubrikStateType), typeof(CategoryButton), new PropertyMetadata(SettingRubrikStateType.Inactive, ActivationStatePropertyChanged));
		public static readonly DependencyProperty ActiveMarkerColorProperty = DependencyProperty.Register("ActiveMarkerColor", typeof(Brush), typeof(CategoryButton), new PropertyMetadata(new SolidColorBrush(Colors.White), ActiveMarkerColorPropertyChanged));
		public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register("BackgroundColor", typeof(Brush), typeof(CategoryButton), new PropertyMetadata(new SolidColorBrush(Colors.White), BackgroundColorPropertyChanged));
		public static readonly DependencyProperty HighlightColorProperty = DependencyProperty.Register("HighlightColor", typeof(Brush), typeof(CategoryButton), new PropertyMetadata(new SolidColorBrush(Colors.White), HighlightColorPropertyChanged));
		public static readonly DependencyProperty ForegroundColorProperty = DependencyProperty.Register("ForegroundColor", typeof(Brush), typeof(CategoryButton), new PropertyMetadata(new SolidColorBrush(Colors.White), ForegroundColorPropertyChanged));

		public CategoryButton()
		{
			InitializeComponent();
		}

		/// <summary>
		/// While the row isn't active, the marker is repainted with the highlight so it stays
		/// invisible against the hovered background.
		/// </summary>
		private void button_MouseEnter(object sender, MouseEventArgs e)
		{
			((Grid)sender).Background = HighlightColor;

			if (ActivationState != SettingRubrikStateType.Active)
			{
				activeMarker.Fill = HighlightColor;
			}
		}

		/// <summary>
		/// Restores the resting colours; an active marker keeps its ActiveMarkerColor.
		/// </summary>
		private void button_MouseLeave(object sender, MouseEventArgs e)
		{
			((Grid)sender).Background = BackgroundColor;

			if (ActivationState != SettingRubrikStateType.Active)
			{
				activeMarker.Fill = BackgroundColor;
			}
		}

		/// <summary>
		/// Fires for any mouse button, and on press, so the click happens even if the pointer
		/// leaves before release.
		/// </summary>
		private void button_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Click?.Invoke(this, new AppButtonClickedEventArgs());
		}

		/// <summary>
		/// Text is a plain property rather than a dependency property, so it reads back from the
		/// label and can't be the target of a XAML binding; the tooltip repeats the text.
		/// </summary>
		public string Text
		{
			get => label.Text;
			set
			{
				label.Text = value;
				label.ToolTip = value;
			}
		}

		public string Icon
		{
			get => (string)GetValue(IconProperty);
			set => SetValue(IconProperty, value);
		}

		/// <summary>
		/// The icon string is handed unchanged to the SVG element as its source.
		/// </summary>
		private static void IconPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var oSender = (CategoryButton)sender;
			oSender.svgIcon.Source = (string)e.NewValue;
		}

		public SettingRubrikStateType ActivationState
		{
			get => (SettingRubrikStateType)GetValue(ActivationStateProperty);
			set => SetValue(ActivationStateProperty, value);
		}

		/// <summary>
		/// Only Active paints the marker; every other state fills it with the background colour so
		/// it disappears.
		/// </summary>
		private static void ActivationStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var oSender = (CategoryButton)sender;
			if ((SettingRubrikStateType)e.NewValue == SettingRubrikStateType.Active)
			{
				oSender.activeMarker.Fill = oSender.ActiveMarkerColor;
			}
			else
			{
				oSender.activeMarker.Fill = oSender.BackgroundColor;
			}
		}

		public Brush ActiveMarkerColor
		{
			get => (Brush)GetValue(ActiveMarkerColorProperty);
			set => SetValue(ActiveMarkerColorProperty, value);
		}

		private static void ActiveMarkerColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
		}

		public Brush BackgroundColor
		{
			get => (Brush)GetValue(BackgroundColorProperty);
			set => SetValue(BackgroundColorProperty, value);
		}

		/// <summary>
		/// Only the row background is repainted here.
		/// </summary>
		private static void BackgroundColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var oSender = (CategoryButton)sender;
			oSender.button.Background = (Brush)e.NewValue;
		}

		public Brush HighlightColor
		{
			get => (Brush)GetValue(HighlightColorProperty);
			set => SetValue(HighlightColorProperty, value);
		}

		private static void HighlightColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
		}

		public Brush ForegroundColor
		{
			get => (Brush)GetValue(ForegroundColorProperty);
			set => SetValue(ForegroundColorProperty, value);
		}

		private static void ForegroundColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var oSender = (CategoryButton)sender;
			oSender.label.Foreground = (Brush)e.NewValue;
			oSender.label.Foreground = (Brush)e.NewValue;
		}
    }
}
