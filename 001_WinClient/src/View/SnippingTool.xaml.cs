/*
 * Lets the user frame part of the primary screen and saves those pixels to an image file. On load
 * the window shows a still image of the screen behind the snipper frame and sizes itself to the
 * primary screen. Enter or the accept button hides the frame, waits 500 ms on a dispatcher timer,
 * then copies the screen area inside the frame, turns it into a BitmapSource through a GDI bitmap
 * handle and saves it. Escape or cancel closes the window, and the window also closes after each
 * capture attempt.
 */
using System.Windows;
using QUAROZO.Domain.Services.Logging;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using QUAROZO.Domain.Utilities;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace WinClient.View
{
    public partial class SnippingTool : Window
    {
        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Frees the GDI bitmap handle that Bitmap.GetHbitmap creates; the garbage collector does
        /// not release it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(System.IntPtr hObject);
        
        public SnippingTool()
        {
            InitializeComponent();
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            TakeScreenshot();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            BitmapSource screenPrimary = QUAROZO.Domain.Utilities.Utils.GetScreenImage();
            if (screenPrimary != null)
            {
                dummyScreen.Source = screenPrimary;
            }

            Width = (int)SystemParameters.PrimaryScreenWidth;
            Height = (int)SystemParameters.PrimaryScreenHeight;
        }

        /// <summary>
        /// Every key is marked handled, not only Enter and Escape, so no key press reaches the
        /// window's controls.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                TakeScreenshot();
            }
            else if (e.Key == Key.Escape)
            {
                Close();
            }

            e.Handled = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The frame is hidden first and the copy waits 500 ms, which gives the window time to
        /// redraw without it before screen pixels are read. The timer stops after its first tick,
        /// so each call captures once.
        /// </summary>
        private void TakeScreenshot()
        {
            snipper.Visibility = Visibility.Hidden;

            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += (obj, args) =>
            {
                InternalTakeScreenshot();
                timer.Stop();
            };

            timer.Start();
        }

        /// <summary>
        /// The captured area lies 1 pixel inside the frame on every side. For example, a 300 by 200
        /// frame gives a 298 by 198 bitmap copied from the screen point that matches the frame's
        /// (1,1). Any failure is logged and the window still closes.
        /// </summary>
        private void InternalTakeScreenshot()
        {
            BitmapSource bmSource = null;
            try
            {
                using System.Drawing.Bitmap bmpScreenshot = new((int)snipper.Width - 2, (int)snipper.Height - 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (System.Drawing.Graphics gfxScreenshot = System.Drawing.Graphics.FromImage(bmpScreenshot))
                {
                    System.Windows.Point pointScreen = snipper.PointToScreen(new System.Windows.Point(1, 1));
                    gfxScreenshot.CopyFromScreen((int)pointScreen.X, (int)pointScreen.Y, 0, 0, bmpScreenshot.Size);
                    // The HBITMAP is a separate GDI object. The finally block releases it even
                    // when the conversion throws.
                    System.IntPtr hBitmap = bmpScreenshot.GetHbitmap();
                    try
                    {
                        bmSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, System.IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                    finally
                    {
                        DeleteObject(hBitmap);
                    }
                }
                Utils.SaveImageToFile(bmSource, "bmp", @"C:\tmp\" + "screenshot.png");
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }

            Close();
        }
    }
}
