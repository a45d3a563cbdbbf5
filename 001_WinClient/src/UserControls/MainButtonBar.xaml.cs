/*
 * A navigation bar of seven SVGTextButton buttons that raises a separate public event for each
 * click and marks the current section. A click enables every button and then disables the clicked
 * one. A change of ActiveButton enables every button, clears every highlight, then disables and
 * highlights the single matching button. Both paths begin with EnableAllButtons, so at most one
 * button is left disabled. The static Update finds the bar through the application object and
 * resets its DataContext so its bindings read their values again.
 */
using System.Windows;
using System.Windows.Controls;

using WinClient.Model.Events;
using WinClient.ViewModel;


namespace WinClient.UserControls
{
    /// <summary>
    /// Interaktionslogik für MainButtonBar.xaml
    /// </summary>
    public partial class MainButtonBar : UserControl
    {

        #region Private Members

        /// <summary>
        /// Assigned before InitializeComponent, so GlobalViewModel can already be read while the
        /// XAML is loading.
        /// </summary>
        private WinClient.Model.ApplicationBase _applicationBase;

        /// <summary>
        /// A copy of ActiveButton, written by the changed callback and read by Refresh.
        /// </summary>
        private ActiveButtonType _activeButtonType;

        #endregion

        #region Ctor

        public MainButtonBar()
        {
            _applicationBase = App.Current.ApplicationBase;

            InitializeComponent();
        }

        #endregion

        #region Events

        /// <summary>
        /// Each event is raised with the clicked button as sender and a new, empty args object, not
        /// the args of the original click.
        /// </summary>
        public event AppButtonClickedEventHandler? CallHistoryClick;
        public event AppButtonClickedEventHandler? KontakteClick;
        public event AppButtonClickedEventHandler? ChatClick;
        public event AppButtonClickedEventHandler? PhoneClick;
        public event AppButtonClickedEventHandler? VerlaufClick;
        public event AppButtonClickedEventHandler? CallCenterClick;
        public event AppButtonClickedEventHandler? EinstellungenClick;

        #endregion

        #region Properties

        #region ActiveButton

        /// <summary>
        /// The callback does not run for the default Nix, so Refresh is not called until
        /// ActiveButton first changes.
        /// </summary>
        public static readonly DependencyProperty ActiveButtonProperty = DependencyProperty.Register(
            nameof(ActiveButton), typeof(ActiveButtonType), typeof(MainButtonBar), new PropertyMetadata(ActiveButtonType.Nix, ActiveButtonPropertyChanged));

        public ActiveButtonType ActiveButton
        {
            get { return (ActiveButtonType)GetValue(ActiveButtonProperty); }
            set { SetValue(ActiveButtonProperty, value); }
        }

        /// <summary>
        /// Runs only when the value really changes, so setting the same section again does not undo
        /// a button state that was changed by a click.
        /// </summary>
        private static void ActiveButtonPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var @this = (MainButtonBar)sender;

            @this._activeButtonType = (ActiveButtonType)e.NewValue;

            @this.Refresh();
        }

        #endregion

        /// <summary>
        /// Read from the application object on each access; no change notification is raised for
        /// it.
        /// </summary>
        public GlobalViewModel GlobalViewModel => _applicationBase.GlobalViewModel;

        #endregion

        #region CallbackHandler

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// The click only disables the button. Highlighting changes only when a listener sets
        /// ActiveButton. The cast throws if the sender is not an SVGTextButton, and the other click
        /// handlers follow the same pattern.
        /// </summary>
        private void btnKontakte_Click(object sender, AppButtonClickedEventArgs e)
        {
            EnableAllButtons();
            ((SVGTextButton)sender).IsEnabled = false;

            KontakteClick?.Invoke(sender, new AppButtonClickedEventArgs());
        }

        private void btnCallHistory_Click(object sender, AppButtonClickedEventArgs e)
        {
            EnableAllButtons();
            ((SVGTextButton)sender).IsEnabled = false;

            CallHistoryClick?.Invoke(sender, new AppButtonClickedEventArgs());
        }

        private void btnChat_Click(object sender, AppButtonClickedEventArgs e)
        {
            EnableAllButtons();
            ((SVGTextButton)sender).IsEnabled = false;

            ChatClick?.Invoke(sender, new AppButtonClickedEventArgs());
        }

        private void btnVerlauf_Click(object sender, AppButtonClickedEventArgs e)
        {
            EnableAllButtons();
            ((SVGTextButton)sender).IsEnabled = false;

            VerlaufClick?.Invoke(sender, new AppButtonClickedEventArgs());
        }

        private void btnCallCenter_Click(object sender, AppButtonClickedEventArgs e)
        {
            EnableAllButtons();
            ((SVGTextButton)sender).IsEnabled = false;

            CallCenterClick?.Invoke(sender, new AppButtonClickedEventArgs());
        }

        private void btnPhone_Click(object sender, AppButtonClickedEventArgs e)
        {
            EnableAllButtons();
            ((SVGTextButton)sender).IsEnabled = false;

            PhoneClick?.Invoke(sender, new AppButtonClickedEventArgs());
        }

        private void btnEinstellungen_Click(object sender, AppButtonClickedEventArgs e)
        {
            EnableAllButtons();
            ((SVGTextButton)sender).IsEnabled = false;

            EinstellungenClick?.Invoke(sender, new AppButtonClickedEventArgs());
        }

        #endregion

        #region Methods

        /// <summary>
        /// All seven buttons must be listed here and in Refresh; a button missing from this list
        /// would stay disabled after its first click.
        /// </summary>
        private void EnableAllButtons()
        {
            btnKontakte.IsEnabled = true;
            btnCallHistory.IsEnabled = true;
            btnChat.IsEnabled = true;
            btnVerlauf.IsEnabled = true;
            btnPhone.IsEnabled = true;
            btnCallCenter.IsEnabled = true;
            btnEinstellungen.IsEnabled = true;
        }

        /// <summary>
        /// Example: Chat enables all buttons, clears all highlights, then disables and highlights
        /// btnChat. For Nix, or any value without a case, all buttons end enabled and none
        /// highlighted.
        /// </summary>
        private void Refresh()
        {
            EnableAllButtons();

            btnPhone.IsHighlighted = false;
            btnCallHistory.IsHighlighted = false;
            btnKontakte.IsHighlighted = false;
            btnChat.IsHighlighted = false;
            btnVerlauf.IsHighlighted = false;
            btnCallCenter.IsHighlighted = false;
            btnEinstellungen.IsHighlighted = false;

            switch (_activeButtonType)
            {
                case ActiveButtonType.Contacts:
                    btnKontakte.IsEnabled = false;
                    btnKontakte.IsHighlighted = true;
                    break;
                case ActiveButtonType.CallHistory:
                    btnCallHistory.IsEnabled = false;
                    btnCallHistory.IsHighlighted = true;
                    break;
                case ActiveButtonType.Chat:
                    btnChat.IsEnabled = false;
                    btnChat.IsHighlighted = true;
                    break;
                case ActiveButtonType.Phone:
                    btnPhone.IsEnabled = false;
                    btnPhone.IsHighlighted = true;
                    break;
                case ActiveButtonType.Verlauf:
                    btnVerlauf.IsEnabled = false;
                    btnVerlauf.IsHighlighted = true;
                    break;
                case ActiveButtonType.CallCenter:
                    btnCallCenter.IsEnabled = false;
                    btnCallCenter.IsHighlighted = true;
                    break;
                case ActiveButtonType.Einstellungen:
                    btnEinstellungen.IsEnabled = false;
                    btnEinstellungen.IsHighlighted = true;
                    break;
            }
        }

        /// <summary>
        /// Static, so callers need no reference to the bar. It does nothing when there is no
        /// current App or the bar is not a FrameworkElement. Setting DataContext to null and back
        /// makes the bindings read their source again, including sources that raise no change
        /// notification.
        /// </summary>
        public static void Update()
        {
            var elem = App.Current?.ApplicationBase.MainButtonBar as FrameworkElement;
            if (elem != null)
            {
                var context = elem.DataContext;

                elem.DataContext = null;
                elem.DataContext = context;
            }
        }

        #endregion

    }
}
