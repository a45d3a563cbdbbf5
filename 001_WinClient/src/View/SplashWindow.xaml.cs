/*
 * Splash window whose size comes from a bitmap at an absolute path. It shows an .svg file with the
 * same name instead when one sits beside the bitmap. The public methods go through
 * Dispatcher.Invoke, so other threads can show, update, close or raise the window. Exceptions
 * while loading the image or raising the window are swallowed, and the window is then left unsized
 * and not made visible.
 */
using QUAROZO.Domain.Models.Others;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WinClient.ViewModel;

namespace WinClient.View
{
    public partial class SplashWindow : Window
    {
        private SplashWindowViewModel ViewModel;

        public SplashWindow(string filepath)
        {
            DataContext = ViewModel = new SplashWindowViewModel();
            InitializeComponent();
            try
            {
                ImageSource image = new BitmapImage(new Uri(filepath, UriKind.Absolute));

                Width = (image as BitmapSource).PixelWidth;
                // For example, a 400 by 300 pixel image gives a 400 by 328 window.
                Height = (image as BitmapSource).PixelHeight + 28;

                // For C:\img\splash.png this builds C:\img\splash.svg. When that file exists, the
                // bitmap is used only for sizing.
                string svgfile = Path.GetDirectoryName(filepath) + "\\" + Path.GetFileNameWithoutExtension(filepath) + ".svg";
                if (File.Exists(svgfile))
                {
                    ViewModel.SVGImage = svgfile;
                }
                else
                {
                    ViewModel.Image = image;
                }
                Visibility = Visibility.Visible;
            }
            catch (Exception)
            {
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        public void SetStartupInfo(string info)
        {
            // Invoke blocks the calling thread until the UI thread has set the text.
            Dispatcher.Invoke(() => { return StartupInfo.Text = info; });
        }

        public void DisplayWindow()
        {
            Dispatcher.Invoke(Show);
        }

        public void HideWindow()
        {
            Dispatcher.Invoke(Close);
        }

        public void BringToFront()
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Activate();
                    // Cycling from minimized back to normal shows the window again after Activate,
                    // so it surfaces even when Activate alone does not bring it forward.
                    WindowState = WindowState.Minimized;
                    WindowState = WindowState.Normal;
                }));
            }
            catch
            {
            }
        }
    }
}
