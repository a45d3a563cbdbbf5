/*
 * Draws a spinner of nine dots on a canvas and turns it while the control is visible. HandleLoaded
 * sizes and places the dots once, based on Size. HandleVisibleChanged starts or stops a dispatcher
 * timer, and each tick rotates SpinnerRotate by one dot step. Unloading stops the timer. Because
 * the layout is worked out only on Loaded, Size has to be set before the control loads to take
 * effect.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace WinClient.UserControls {
    /// <summary>
    /// Interaction logic for ProgressRing.xaml
    /// </summary>
    public partial class ProgressRing :UserControl {
        /// <summary>
        /// The timer runs on this control's Dispatcher at ContextIdle priority, so ticks arrive on
        /// the UI thread after higher-priority work such as input and layout.
        /// </summary>
        private readonly DispatcherTimer _animationTimer;
        public ProgressRing() {
            InitializeComponent();
            _animationTimer = new DispatcherTimer(DispatcherPriority.ContextIdle , Dispatcher);
            // Each tick is 90 ms. At 36 degrees per tick, a full turn takes ten ticks, or 900 ms.
            _animationTimer.Interval = new TimeSpan(0 , 0 , 0 , 0 , 90);
        }
        public static readonly DependencyProperty ToolTipTextProperty =
            DependencyProperty.Register("ToolTipText",
                typeof(string),
                typeof(ProgressRing) ,
                new PropertyMetadata("" , ToolTipTextPropertyChanged));

        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size",
                typeof(double) ,
                typeof(ProgressRing) ,
                new PropertyMetadata((double)0 , SizePropertyChanged));

        public string ToolTipText {
            get { return (string)GetValue(ToolTipTextProperty); }
            set { SetValue(ToolTipTextProperty , value); }
        }

        private static void ToolTipTextPropertyChanged(DependencyObject sender , DependencyPropertyChangedEventArgs e) {
            // The tooltip is placed on LayoutRoot, not on the control itself. A null value leaves
            // the previous tooltip in place.
            if (e.NewValue != null) {
                ((ProgressRing)sender).LayoutRoot.ToolTip = (string)e.NewValue;
            }
        }

        public double Size {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty , value); }
        }
        private static void SizePropertyChanged(DependencyObject sender , DependencyPropertyChangedEventArgs e) {
        }
        private void Start() {
            // The handler is attached here and detached again in Stop, so a stopped ring has no
            // tick handler attached.
            _animationTimer.Tick += HandleAnimationTick;
            _animationTimer.Start();
        }

        private void Stop() {
            _animationTimer.Stop();
            // Every Stop, including the one on Unload, clears the whole application's cursor
            // override. This also clears any override cursor that other code has set.
            Mouse.OverrideCursor = null;
            _animationTimer.Tick -= HandleAnimationTick;
        }

        private void HandleAnimationTick(object sender , EventArgs e) {
            // 36 degrees equals the 2π/10 spacing of the dots, so each tick shifts the ring by
            // exactly one dot position. The modulo keeps the angle between 0 and 359.
            SpinnerRotate.Angle = (SpinnerRotate.Angle + 36) % 360;
        }

        private void HandleLoaded(object sender , RoutedEventArgs e) {
            ViewboxRoot.Width = Size;
            ViewboxRoot.Height = Size;

            // The canvas is 20% larger than Size: Size 100 gives a 120 by 120 canvas. That leaves
            // room for dots whose centres lie on a circle of radius Size/2.
            CanvasRoot.Width = 120 * (Size / 100);
            CanvasRoot.Height = 120 * (Size / 100);

            // Each dot's diameter is a fifth of Size, so 20 for Size 100.
            var W = Size / 5;
            C0.Width = W;
            C0.Height = W;
            C1.Width = W;
            C1.Height = W;
            C2.Width = W;
            C2.Height = W;
            C3.Width = W;
            C3.Height = W;
            C4.Width = W;
            C4.Height = W;
            C5.Width = W;
            C5.Height = W;
            C6.Width = W;
            C6.Height = W;
            C7.Width = W;
            C7.Height = W;
            C8.Width = W;
            C8.Height = W;

            // The circle is split into ten 36-degree slots, but only nine dots are placed, so slot
            // 9 stays empty and forms the gap. Starting at π puts dot 0 at the top centre.
            SetPosition(C0 , Math.PI , 0 , (2 * Math.PI) / 10 , W);
            SetPosition(C1 , Math.PI , 1 , (2 * Math.PI) / 10 , W);
            SetPosition(C2 , Math.PI , 2 , (2 * Math.PI) / 10 , W);
            SetPosition(C3 , Math.PI , 3 , (2 * Math.PI) / 10 , W);
            SetPosition(C4 , Math.PI , 4 , (2 * Math.PI) / 10 , W);
            SetPosition(C5 , Math.PI , 5 , (2 * Math.PI) / 10 , W);
            SetPosition(C6 , Math.PI , 6 , (2 * Math.PI) / 10 , W);
            SetPosition(C7 , Math.PI , 7 , (2 * Math.PI) / 10 , W);
            SetPosition(C8 , Math.PI , 8 , (2 * Math.PI) / 10 , W);
        }

        private void SetPosition(Ellipse ellipse , double offset , double posOffSet , double step , double dotSize) {
            // Centres the dot on the canvas, then offsets it by the sine and cosine of its angle
            // times Size/2. For Size 100, dot 0 gets Left = (120-20)/2 + sin(π)·50 = 50 and Top =
            // 50 + cos(π)·50 = 0, the top middle. Dot 5, at angle 2π, lands at Left 50, Top 100,
            // whose bottom edge meets the 120 canvas edge.
            ellipse.SetValue(Canvas.LeftProperty , (CanvasRoot.Width - dotSize) / 2 + Math.Sin((offset + (posOffSet * step))) * (Size / 2));
            ellipse.SetValue(Canvas.TopProperty , (CanvasRoot.Height - dotSize) / 2 + Math.Cos((offset + (posOffSet * step))) * (Size / 2));
        }
        private void HandleUnloaded(object sender , RoutedEventArgs e) {
            // Stops the timer when the control leaves the visual tree, regardless of what the
            // visibility handler last did.
            Stop();
        }

        private void HandleVisibleChanged(object sender , DependencyPropertyChangedEventArgs e) {
            // IsVisible turning true starts the spin and turning false stops it. This is the only
            // place Start is called.
            if ((bool)e.NewValue) {
                Start();
            }
            else {
                Stop();
            }
        }
    }
}
