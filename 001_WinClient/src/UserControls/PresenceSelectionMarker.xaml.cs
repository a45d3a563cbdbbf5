/*
 * Wraps a presence button (btnPresenceSelection) in a user control and points it at the local
 * user's Jid, taken from the application singleton, each time the control loads. JabberID reads
 * and writes the inner button directly. Two brush dependency properties are exposed so the
 * control's colours can be set or bound.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WinClient.Model.Events;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;

namespace WinClient.UserControls {
    /// <summary>
    /// Interaction logic for PresenceSelectionMarker.xaml
    /// </summary>
    public partial class PresenceSelectionMarker :UserControl {

        /// <summary>
        /// The default is one white brush stored in the metadata, so every instance that leaves
        /// this unset shares that same brush object.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register("BackgroundColor",
            typeof(Brush),
            typeof(PresenceSelectionMarker),
            new PropertyMetadata(new SolidColorBrush(Colors.White)));

        public static readonly DependencyProperty ForegroundColorProperty = DependencyProperty.Register("ForegroundColor",
             typeof(Brush),
             typeof(PresenceSelectionMarker),
                new PropertyMetadata(new SolidColorBrush(Colors.White)));

        private ApplicationBaseX _applicationBase;

        public PresenceSelectionMarker() {
            // The singleton is fetched before InitializeComponent, so it is already available when
            // the Loaded handler runs.
            _applicationBase = ApplicationBaseX.Instance();
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender , RoutedEventArgs e) {

            // This runs on every Loaded, so a JabberID assigned before the control loads is
            // replaced by the application's own Jid. A value set after loading stays until the
            // next Loaded.
            btnPresenceSelection.JabberID = _applicationBase.MyJid;
        }
        private void UserControl_Unloaded(object sender , RoutedEventArgs e) {

              }
        /// <summary>
        /// There is no backing field, so the inner button is the only place the Jid is kept.
        /// </summary>
        public Jid JabberID {
            get => btnPresenceSelection.JabberID;
            set => btnPresenceSelection.JabberID = value;
        }

        public string Text {
            get => "";
            set {
            }
        }

        public Brush BackgroundColor {
            get => (Brush)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty , value);
        }

        public Brush ForegroundColor {
            get => (Brush)GetValue(ForegroundColorProperty);
            set => SetValue(ForegroundColorProperty , value);
        }
        private void btnPresenceSelection_MouseDown(object sender , MouseButtonEventArgs e) {

        }
    }
}
