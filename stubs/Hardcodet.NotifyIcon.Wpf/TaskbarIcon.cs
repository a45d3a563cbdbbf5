// Stand-in for Hardcodet.NotifyIcon.Wpf (the WPF tray icon, not served by NuGet): only the TaskbarIcon
// element as MainWindow.xaml uses it (IconSource, ToolTipText, DoubleClickCommand, ContextMenu, Dispose).
// The icon is shown through the WinForms NotifyIcon; a right click on it opens the element's ContextMenu.
using System.IO;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public static readonly DependencyProperty IconSourceProperty = DependencyProperty.Register("IconSource", typeof(ImageSource), typeof(TaskbarIcon),
            new PropertyMetadata(null, (d, e) => ((TaskbarIcon)d).SetIcon(e.NewValue as BitmapSource)));
        public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register("ToolTipText", typeof(string), typeof(TaskbarIcon),
            new PropertyMetadata(null, (d, e) => ((TaskbarIcon)d)._notifyIcon.Text = (string)e.NewValue ?? string.Empty));

        public static readonly DependencyProperty DoubleClickCommandProperty = DependencyProperty.Register("DoubleClickCommand", typeof(ICommand), typeof(TaskbarIcon));
        public static readonly DependencyProperty DoubleClickCommandParameterProperty = DependencyProperty.Register("DoubleClickCommandParameter", typeof(object), typeof(TaskbarIcon));

        private readonly System.Windows.Forms.NotifyIcon _notifyIcon = new System.Windows.Forms.NotifyIcon();

        public TaskbarIcon()
        {
            _notifyIcon.DoubleClick += (sender, e) =>
            {
                if (DoubleClickCommand?.CanExecute(DoubleClickCommandParameter) == true)
                    DoubleClickCommand.Execute(DoubleClickCommandParameter);
            };
            _notifyIcon.MouseUp += (sender, e) =>
            {
                if (e.Button != System.Windows.Forms.MouseButtons.Right || ContextMenu == null)
                    return;
                ContextMenu.DataContext ??= DataContext;
                ContextMenu.Placement = PlacementMode.MousePoint;
                ContextMenu.IsOpen = true;
            };
        }

        public ImageSource IconSource
        {
            get => (ImageSource)GetValue(IconSourceProperty);
            set => SetValue(IconSourceProperty, value);
        }

        public string ToolTipText
        {
            get => (string)GetValue(ToolTipTextProperty);
            set => SetValue(ToolTipTextProperty, value);
        }

        public ICommand DoubleClickCommand
        {
            get => (ICommand)GetValue(DoubleClickCommandProperty);
            set => SetValue(DoubleClickCommandProperty, value);
        }

        public object DoubleClickCommandParameter
        {
            get => GetValue(DoubleClickCommandParameterProperty);
            set => SetValue(DoubleClickCommandParameterProperty, value);
        }

        private void SetIcon(BitmapSource source)
        {
            var old = _notifyIcon.Icon;
            _notifyIcon.Icon = null;
            if (source != null)
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                using var stream = new MemoryStream();
                encoder.Save(stream);
                using var bitmap = new System.Drawing.Bitmap(stream);
                _notifyIcon.Icon = System.Drawing.Icon.FromHandle(bitmap.GetHicon());
            }
            old?.Dispose();
            _notifyIcon.Visible = _notifyIcon.Icon != null;
        }

        public void Dispose()
        {
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
        }
    }
}
