/*
 * Declares routed UI commands shared across the WPF client. The first five carry function-key
 * gestures F2 through F6, so any element that binds them gets those shortcuts. The two
 * subscription-request commands have no gesture and run only when a control or code invokes them.
 * What each command does is decided by the CommandBinding that handles it.
 */
using System.Windows.Input;

namespace WinClient.Commands
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Code Smell", "S1118:Utility classes should not have public constructors", Justification = "Simple command wrapper")]
    public static class CustomCommands
    {
        /// <summary>
        /// Text and name are the same string, and the owner type is this class, which identifies
        /// the command to the routing system.
        /// </summary>
        public static readonly RoutedUICommand Screenshot = new RoutedUICommand("Screenshot", "Screenshot", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F2)
            });

        public static readonly RoutedUICommand PartialScreenshot = new RoutedUICommand("PartialScreenshot", "PartialScreenshot", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F3)
            });

        public static readonly RoutedUICommand SendFile = new RoutedUICommand("SendFile", "SendFile", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F4)
            });

        public static readonly RoutedUICommand Dial = new RoutedUICommand("Dial", "Dial", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F5)
            });

        /// <summary>
        /// F6 only raises the command; closing happens only where a window attaches a binding for
        /// it.
        /// </summary>
        public static readonly RoutedUICommand CloseApp = new RoutedUICommand("CloseApp", "CloseApp", typeof(CustomCommands),
            new InputGestureCollection()
            {
                new KeyGesture(Key.F6)
            });

        public static readonly RoutedUICommand SubscriptionRequestAccept = new RoutedUICommand("SubscriptionRequestAccept", "SubscriptionRequestAccept", typeof(CustomCommands));

        public static readonly RoutedUICommand SubscriptionRequestDecline = new RoutedUICommand("SubscriptionRequestDecline", "SubscriptionRequestDecline", typeof(CustomCommands));

    }
}
