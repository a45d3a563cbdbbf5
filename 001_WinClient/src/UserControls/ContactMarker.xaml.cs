/*
 * Shows a contact's presence and phone state as overlay elements, and switches their visibility as
 * status events arrive. While loaded, the control subscribes to the application-wide event hub for
 * repository changes, XMPP connection, PEP presence and phone status, and it unsubscribes on
 * unload. Handlers run off the UI thread, so they marshal through the dispatcher before touching
 * elements. The control does not push status itself: on load, and whenever JabberID or Number
 * changes, a delayed background task asks the PEP and phone-state handlers for the current state,
 * and the answers come back through the same events. Contact is filled lazily by looking up
 * JabberID in the contact repository.
 */
using QUAROZO.Domain.Models.Contacts;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Domain.Services.Phone;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using WinClient.Converter;
namespace WinClient.UserControls
{
    public partial class ContactMarker : UserControl
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// JabberID defaults to a Jid built from an empty string rather than null, so null checks
        /// on it pass unless null is assigned explicitly; each change schedules a state request.
        /// </summary>
        public static readonly DependencyProperty JabberIDProperty =
            DependencyProperty.Register("JabberID", typeof(Jid), typeof(ContactMarker), new PropertyMetadata(new Jid(string.Empty), JabberIDPropertyChanged));
        public static readonly DependencyProperty NumberProperty =
            DependencyProperty.Register("Number", typeof(string), typeof(ContactMarker), new PropertyMetadata(string.Empty, NumberPropertyChanged));
        public static readonly DependencyProperty ContactProperty =
            DependencyProperty.Register("Contact", typeof(ContactNextGeneration), typeof(ContactMarker), new PropertyMetadata(null, ContactPropertyChanged));
        public static readonly DependencyProperty AvatarImageSourceProperty =
            DependencyProperty.Register("AvatarImageSource", typeof(ImageSource), typeof(ContactMarker), new PropertyMetadata(null, AvatarImageSourcePropertyChanged));

        PresenceStatusColorConverter _presenceStatusColorConverter = new PresenceStatusColorConverter();
        PhoneStatusColorConverter _phoneStatusColorConverter = new PhoneStatusColorConverter();

        readonly PresenceInfo _presenceInfo = new PresenceInfo()
        {
            State = 0,
            Statemessage = string.Empty,
            ValidUntil = 0
        };

        QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBase;

        private string debugId = System.Guid.NewGuid().ToString();

        public ContactMarker()
        {
            // Cached singleton that supplies the event hub and the user's own context and XMPP
            // server, which IsExtern compares against.
            _applicationBase = QUAROZO.Domain.Models.Others.ApplicationBaseX.Instance();
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A disabled marker neither loads contact data nor subscribes nor requests state, so
            // Disabled has to be set before the control is loaded; Unloaded still removes the
            // handlers, which does nothing when none were added.
            if (Disabled) return;

            LoadContactInfo(false);

            // Both values are copied here on the UI thread because a dependency property can only
            // be read on the thread that owns the control, and the task below runs on a pool
            // thread.
            var jid = JabberID;
            var number = Number;
            // Loaded can fire again after an Unloaded, for example when the control is moved in
            // the visual tree; the matching removals in UserControl_Unloaded keep handlers from
            // being added twice.
            _applicationBase.EVENTS.ContactRepositoryChanged += OnContactRepositoryChanged;
            _applicationBase.EVENTS.XmppConnected += OnXmppConnected;
            _applicationBase.EVENTS.PEPStatusChanged += OnPEPStatusChanged;
            _applicationBase.EVENTS.PhoneStatusChanged += OnPhoneStatusChanged;

            // Best doing a time delayed refresh because when shown on ContactPopup the contact repo might not have been loaded so JabberID is not set
            System.Threading.Tasks.Task.Run(() =>
            {
                System.Threading.Thread.Sleep(100);
                // Because of the empty default, jid is normally non-null, so a request for it is
                // still sent; phone state is asked for both the JID's user part and Number, and
                // replies arrive through OnPEPStatusChanged and OnPhoneStatusChanged.
                if (jid != null)
                {
                    PEPStatusHandler.Instance().RequestState(jid);
                    PhoneStateHandler.Instance().RequestState(jid.User);
                }
                PhoneStateHandler.Instance().RequestState(number);
            });
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The event hub outlives the control, so without these removals it would keep this
            // control reachable and keep calling its handlers after it leaves the tree.
            _applicationBase.EVENTS.ContactRepositoryChanged -= OnContactRepositoryChanged;
            _applicationBase.EVENTS.XmppConnected -= OnXmppConnected;
            _applicationBase.EVENTS.PEPStatusChanged -= OnPEPStatusChanged;
            _applicationBase.EVENTS.PhoneStatusChanged -= OnPhoneStatusChanged;
        }
        private void OnPhoneStatusChanged(string number, ContactStatus.Phone state)
        {
            try
            {
                // Invoke blocks the raising thread until the handler has run on the UI thread;
                // without an Application nothing happens, and any exception from the dispatch or
                // the handler is caught and dropped instead of reaching the code that raised the
                // event.
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    HandlePhoneStatusAsync(number, state);
                });
            }
            catch (System.Exception)
            {}
        }
        private void HandlePhoneStatusAsync(string number, ContactStatus.Phone state)
        {
            // A non-blank Number takes precedence: when set, only an exact number match updates
            // the marker and the JID branch is never tried. Without a Number, the event's number
            // is compared with the JID's user part, but only for a JID on the user's own context
            // and server; e.g. JabberID user 201 on the own server matches event number 201, the
            // same user on another server does not.
            if(!string.IsNullOrWhiteSpace(Number))
            {
                if (number == Number)
                {
                    log.DebugEx(2, "SetPhoneState for number: " + System.Convert.ToString(number) +
                                             " state: " + System.Convert.ToString(state));
                    SetMyPhoneState(state);
                }
            }
            else if (JabberID != null && JabberID.IsValid() && JabberID.Context == QUAROZO.Domain.Models.Others.ApplicationBaseX.Instance().MyContext && JabberID.Server == QUAROZO.Domain.Models.Others.ApplicationBaseX.Instance().MyXmppServer && JabberID.User == number)
            {
                log.DebugEx(2, "SetPhoneState for JID: " + JabberID.Bare + " state: " + Convert.ToString(state));
                SetMyPhoneState(state);
            }
        }
        private void SetMyPhoneState(ContactStatus.Phone state)
        {
            // Reloads the contact only if none is loaded yet. For Idle, Ringing or Busy, exactly
            // one of the three phone elements becomes visible. Any other state, such as Unknown,
            // collapses all three and leaves the separate Unknown element as it is.
            LoadContactInfo(false);
            Online.Visibility = state == ContactStatus.Phone.Idle ? Visibility.Visible : Visibility.Collapsed;
            Ringing.Visibility = state == ContactStatus.Phone.Ringing ? Visibility.Visible : Visibility.Collapsed;
            Onphone.Visibility = state == ContactStatus.Phone.Busy ? Visibility.Visible : Visibility.Collapsed;
        }
        private void OnPEPStatusChanged(Jid from, string message, int state, bool onPhone)
        {
            try
            {
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    HandlePresenceAsync(from, message, state, onPhone);
                });
            }
            catch (System.Exception)
            {}
        }
        private void HandlePresenceAsync(Jid from, string message, int state, bool onPhone)
        {
            // Events are matched on the bare JID, so every resource of the same account updates
            // this marker.
            if (from == null) return;
            if (from.Bare == JabberID?.Bare)
            {
                // For a contact on another context or server, HandlePhoneStatusAsync accepts no
                // JID match, so the onPhone flag carried with presence sets the phone state: true
                // shows Busy, and false gives Unknown, which collapses all phone elements.
                if (IsExtern())
                {
                    log.DebugEx(2, "SetPhoneState from: " + from.Bare + ", onPhone: " + Convert.ToString(onPhone));
                    SetMyPhoneState(onPhone ? ContactStatus.Phone.Busy : ContactStatus.Phone.Unknown);
                }
                log.DebugEx(2, "HandlePresenceAsync from: " + from.Bare + ", state: " + Convert.ToString(state) + ", message: " + message);
                // The int state is compared with the presence enum values; a value matching none
                // of the four collapses every presence element.
                Available.Visibility = state == (int)ContactStatus.Presence.Available ? Visibility.Visible : Visibility.Collapsed;
                Away.Visibility = state == (int)ContactStatus.Presence.Away ? Visibility.Visible : Visibility.Collapsed;
                Dnd.Visibility = state == (int)ContactStatus.Presence.Dnd ? Visibility.Visible : Visibility.Collapsed;
                Offline.Visibility = state == (int)ContactStatus.Presence.Unknown ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        private bool IsExtern()
        {
            // Returns true only when all four values are known and the JID differs in context or
            // server; while the own context or server is still unknown, the contact counts as
            // local.
            if(JabberID != null && JabberID.IsValid() && _applicationBase.MyContext != null && _applicationBase.MyXmppServer != null)
            {
                if(JabberID.Context != _applicationBase.MyContext || JabberID.Server != _applicationBase.MyXmppServer)
                {
                    return true;
                }
            }
            return false;
        }
        private void LoadContactInfo(bool refresh)
        {
            // Without refresh, the lookup runs only while Contact is still null, so the repeated
            // calls from SetMyPhoneState do nothing once a contact is loaded.
            if(refresh || Contact == null)
            {
                // BeginInvoke queues the lookup on the UI thread without waiting, so JabberID is
                // read when the queued action runs, not when LoadContactInfo was called.
                Application.Current.Dispatcher.BeginInvoke(new System.Action(async () =>
                {
                    var contacts = await ContactRepository.Instance().FindForJidAsync(JabberID, null, null, true);
                    // A null result keeps the previous Contact; otherwise the matches are passed
                    // to MergeContacts and its result replaces Contact.
                    if (contacts != null)
                    {
                        Contact = QUAROZO.Domain.Models.Contacts.ContactNextGeneration.MergeContacts(contacts);
                    }
                }));
            }
        }
        private void OnContactRepositoryChanged(object sender, System.EventArgs e)
        {
            // Repository and connection changes force a reload even when a Contact is already set,
            // since the loaded one may be out of date.
            this.LoadContactInfo(true);
        }
        private void OnXmppConnected(Jid myJid)
        {
            this.LoadContactInfo(true);
        }

        private System.Windows.Media.Brush GetBrushFromConverter(IValueConverter converter, PresenceInfo presenceInfo)
        {
            // The converter receives the presence info and must return a color string such as
            // "#FF00FF00", which BrushConverter parses; the cast requires the parsed brush to be a
            // SolidColorBrush.
            string hexColor = (string)converter.Convert(presenceInfo, null, null, null);
            return (SolidColorBrush)new BrushConverter().ConvertFromString(hexColor);
        }
        public Jid JabberID
        {
            get { return (Jid)GetValue(JabberIDProperty); }
            set
            {
                SetValue(JabberIDProperty, value);
            }
        }

        private static void JabberIDPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ContactMarker c = (ContactMarker)sender;

            // A null JID sends no request. The 500 ms wait runs on a pool thread, and the closure
            // uses e.NewValue instead of reading JabberID there, because dependency properties are
            // bound to the UI thread.
            if (e.NewValue != null)
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(500);
                    PEPStatusHandler.Instance().RequestState((Jid)e.NewValue);
                    PhoneStateHandler.Instance().RequestState(((Jid)e.NewValue).User);
                });
            }
        }
        public string Number
        {
            get { return (string)GetValue(NumberProperty); }
            set
            {
                SetValue(NumberProperty, value);
            }
        }
        private static void NumberPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ContactMarker c = (ContactMarker)sender;

            // Works like the JabberID case but requests only phone state, keyed by the raw number
            // string; an empty string is still requested.
            if (e.NewValue != null)
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(500);
                    PhoneStateHandler.Instance().RequestState((string)e.NewValue);
                });
            }
        }
        public ContactNextGeneration Contact
        {
            get { return (ContactNextGeneration)GetValue(ContactProperty); }
            set
            {
                SetValue(ContactProperty, value);
            }
        }
        private static void ContactPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }
        public double Size
        {
            get { return this.Height; }
            set
            {
                this.Height = value;

                // Child sizes are given for a nominal 60-unit-high marker and scaled by value/60.
                // For example, Size 30 gives factor 0.5, so Ghost becomes 26 by 26 with left
                // margin 11, and each status dot 11.5 by 11, offset 30. The getter returns Height,
                // so children are resized only through this setter.
                double factor = value / 60;
                Ghost.Width = 52 * factor;
                Ghost.Height = 52 * factor;
                Ghost.Margin = new Thickness(22 * factor, 4 * factor, 0 * factor, 0);

                Online.Width = 78 * factor;
                Online.Height = 60 * factor;

                Ringing.Width = 78 * factor;
                Ringing.Height = 60 * factor;

                Onphone.Width = 78 * factor;
                Onphone.Height = 60 * factor;

                Unknown.Width = 78 * factor;
                Unknown.Height = 60 * factor;

                Available.Width = 23 * factor;
                Available.Height = 22 * factor;
                Available.Margin = new Thickness(60 * factor, 4 * factor, 0 * factor, 0);

                Away.Width = 23 * factor;
                Away.Height = 22 * factor;
                Away.Margin = new Thickness(60 * factor, 4 * factor, 0 * factor, 0);

                Dnd.Width = 23 * factor;
                Dnd.Height = 22 * factor;
                Dnd.Margin = new Thickness(60 * factor, 4 * factor, 0 * factor, 0);

                Offline.Width = 23 * factor;
                Offline.Height = 22 * factor;
                Offline.Margin = new Thickness(60 * factor, 4 * factor, 0 * factor, 0);
            }
        }
        /// <summary>
        /// Read only in UserControl_Loaded; changing it after the marker has loaded has no effect.
        /// </summary>
        public bool Disabled { set; get; }
        public ImageSource AvatarImageSource
        {
            get { return (ImageSource)GetValue(AvatarImageSourceProperty); }
            set
            {
                SetValue(AvatarImageSourceProperty, value);
            }
        }

        private static void AvatarImageSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ContactMarker c = (ContactMarker)sender;
        }
    }
}
