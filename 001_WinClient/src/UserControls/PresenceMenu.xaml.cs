/*
 * Shows a presence picker with three flyouts. Each flyout offers a bare status, up to five preset
 * messages and one free-text message, and each choice is sent to the shared PEPStatusHandler
 * singleton with status value 1, 2 or 3. LoadPepMessages fills the three preset lists. OpenMenu
 * shows the overlay, hooks key presses and syncs every highlight with the handler's current status
 * and message; CloseMenu hides everything and removes that hook. Bindable properties raise
 * PropertyChanged by name for the XAML, and connection events from the application's event hub
 * keep two status-bar flags current.
 */
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using static QUAROZO.Domain.Models.Others.AppEvents;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace WinClient.UserControls {
    /// <summary>
    /// Interaction logic for PresenceMenu.xaml
    /// </summary>
    public partial class PresenceMenu : UserControl, INotifyPropertyChanged {
        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Singleton that supplies the event hub, the presence handler, the connection manager and
        /// the IgnoreKeyPress flag this control toggles.
        /// </summary>
        private ApplicationBaseX _applicationBase;

        /// <summary>
        /// One list per flyout. LoadPepMessages adds the same labels to all three as separate item
        /// objects, so each flyout keeps its own Active highlight.
        /// </summary>
        private ObservableCollection<Model.Other.PresenceMenuItem> _submenuAvailableItems = new ObservableCollection<Model.Other.PresenceMenuItem>();
        private ObservableCollection<Model.Other.PresenceMenuItem> _submenuAwayItems = new ObservableCollection<Model.Other.PresenceMenuItem>();
        private ObservableCollection<Model.Other.PresenceMenuItem> _submenuDndItems = new ObservableCollection<Model.Other.PresenceMenuItem>();

        private bool _showMenuAvailable = false;
        /// <summary>
        /// Pixel height bound by the Available flyout; it is recomputed only when an item is added.
        /// </summary>
        private double _subMenuAvailableHeight = 0;
        private bool _availableCustomTextBoxVisible = false;
        private string _availableCustomText = "";

        private bool _showMenuAway = false;
        private double _subMenuAwayHeight = 0;
        private bool _awayCustomTextBoxVisible = false;
        private string _awayCustomText = "";

        private bool _showMenuDnd = false;
        private double _subMenuDndHeight = 0;
        private bool _dndCustomTextBoxVisible = false;
        private string _dndCustomText = "";

        /// <summary>
        /// Start false and change only when a connect or disconnect event arrives from the hub,
        /// whatever the real state was when the control was built.
        /// </summary>
        private bool _xmppConnected = false;
        private bool _sipConnected = false;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The hub subscriptions are made once here and last as long as the control, independent of
        /// whether the menu is open.
        /// </summary>
        public PresenceMenu() {
            _applicationBase = ApplicationBaseX.Instance();

            InitializeComponent();
            this._applicationBase.EVENTS.XmppDisconnected += OnXmppDisconnected;
            this._applicationBase.EVENTS.XmppConnected += OnXmppConnected;
            this._applicationBase.EVENTS.SipConnected += OnSipConnected;
            this._applicationBase.EVENTS.SipDisconnected += OnSipDisconnected;
        }

        /// <summary>
        /// Bindings match on the string passed here, so renaming a property without changing its
        /// literal leaves the view stale with no error.
        /// </summary>
        public void OnPropertyChanged(string propertyName) {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Hook up events

        /// <summary>
        /// These signatures are fixed by the hub's delegates; the arguments are ignored and only
        /// the connected flag is set.
        /// </summary>
        private void OnXmppDisconnected(string reason, int reasonCode) {
            XMPPConnected = false;
        }

        private void OnXmppConnected(Jid myJid) {
            XMPPConnected = true;
        }

        private void OnSipDisconnected(object sender, SipDisconnectedEventArgs e) {
            SIPConnected = false;
        }

        private void OnSipConnected(object sender, EventArgs e) {
            SIPConnected = true;
        }

        #endregion Hook up events


        /// <summary>
        /// Clears all three lists, then adds each of the first five messages that is not null or
        /// blank to every list, in order. Entries after the fifth are ignored. For example,
        /// ["Lunch", "", "Meeting"] gives two items per list and a height of 90 each. A null result
        /// leaves the lists empty, and the heights keep their previous values because Clear does
        /// not touch them.
        /// </summary>
        public void LoadPepMessages() {
            _submenuAvailableItems.Clear();
            _submenuAwayItems.Clear();
            _submenuDndItems.Clear();
            List<string> messages = this._applicationBase.PresenceHandler.GetPepMessages();
            if (messages != null) {
                // Each index is checked separately, so a blank entry is skipped without shifting
                // the messages after it.
                if (messages.Count >= 1 && !string.IsNullOrWhiteSpace(messages[0])) {
                    AddAvailableSubmenuItem(messages[0]);
                    AddAwaySubmenuItem(messages[0]);
                    AddDndSubmenuItem(messages[0]);
                }
                if (messages.Count >= 2 && !string.IsNullOrWhiteSpace(messages[1])) {
                    AddAvailableSubmenuItem(messages[1]);
                    AddAwaySubmenuItem(messages[1]);
                    AddDndSubmenuItem(messages[1]);
                }
                if (messages.Count >= 3 && !string.IsNullOrWhiteSpace(messages[2])) {
                    AddAvailableSubmenuItem(messages[2]);
                    AddAwaySubmenuItem(messages[2]);
                    AddDndSubmenuItem(messages[2]);
                }
                if (messages.Count >= 4 && !string.IsNullOrWhiteSpace(messages[3])) {
                    AddAvailableSubmenuItem(messages[3]);
                    AddAwaySubmenuItem(messages[3]);
                    AddDndSubmenuItem(messages[3]);
                }
                if (messages.Count >= 5 && !string.IsNullOrWhiteSpace(messages[4])) {
                    AddAvailableSubmenuItem(messages[4]);
                    AddAwaySubmenuItem(messages[4]);
                    AddDndSubmenuItem(messages[4]);
                }
            }
        }

        /// <summary>
        /// Height is item count times 30 plus one more 30; three items give 3*30+30 = 120.
        /// </summary>
        public void AddAvailableSubmenuItem(string label) {
            _submenuAvailableItems.Add(new Model.Other.PresenceMenuItem(label, false));
            SubMenuAvailableHeight = _submenuAvailableItems.Count * 30  + 30;
        }

        public void AddAwaySubmenuItem(string label) {
            _submenuAwayItems.Add(new Model.Other.PresenceMenuItem(label, false));
            SubMenuAwayHeight = _submenuAwayItems.Count * 30 + 30;
        }

        public void AddDndSubmenuItem(string label) {
            _submenuDndItems.Add(new Model.Other.PresenceMenuItem(label, false));
            SubMenuDndHeight = _submenuDndItems.Count * 30 + 30;
        }

        /// <summary>
        /// Clears highlights in all three flyouts, because a newly chosen preset replaces whatever
        /// was active under any status.
        /// </summary>
        private void DeactivateAllMenuItems() {
            foreach (Model.Other.PresenceMenuItem menuItem in _submenuAvailableItems) {
                menuItem.Active = false;
            }
            foreach (Model.Other.PresenceMenuItem menuItem in _submenuAwayItems) {
                menuItem.Active = false;
            }
            foreach (Model.Other.PresenceMenuItem menuItem in _submenuDndItems) {
                menuItem.Active = false;
            }

        }

        #region Available Flyout

        public ObservableCollection<Model.Other.PresenceMenuItem> SubmenuAvailableItems {
            get { return _submenuAvailableItems; }
        }

        public bool ShowMenuAvailable {
            get {
                return _showMenuAvailable;
            }
            set {
                _showMenuAvailable = value;
                OnPropertyChanged("ShowMenuAvailable");
            }
        }

        /// <summary>
        /// Computed from the handler on every read and has no setter, so the view sees a change
        /// only when OpenMenu raises PropertyChanged for it. True only for status 1 with a null or
        /// blank message.
        /// </summary>
        public bool AvailableActive {
            get {
                return string.IsNullOrWhiteSpace(PEPStatusHandler.Instance().CurrentPEPStatusMessage) && PEPStatusHandler.Instance().CurrentPEPStatus == 1;
            }
        }

        public double SubMenuAvailableHeight {
            get { return _subMenuAvailableHeight; }
            set {
                _subMenuAvailableHeight = value;
                OnPropertyChanged("SubMenuAvailableHeight");
            }
        }

        /// <summary>
        /// Controls whether the free-text box inside the Available flyout is shown. It is turned on
        /// by the custom-message row and turned off by CloseMenu, Escape or another flyout opening.
        /// </summary>
        public bool AvailableCustomTextBoxVisible {
            get { return _availableCustomTextBoxVisible; }
            set {
                _availableCustomTextBoxVisible = value;
                OnPropertyChanged("AvailableCustomTextBoxVisible");
            }
        }

        public string AvailableCustomText {
            get { return _availableCustomText; }
            set {
                _availableCustomText = value;
                OnPropertyChanged("AvailableCustomText");
            }
        }

        /// <summary>
        /// True only when the stored custom text is not blank, equals the current message exactly
        /// and the status is 1. For example, stored "Focus" with status 1 and message "Focus" gives
        /// true, while the same message under status 2 gives false.
        /// </summary>
        public bool AvailableCustomTextActive {
            get {
                return !string.IsNullOrWhiteSpace(_availableCustomText)
                    && PEPStatusHandler.Instance().CurrentPEPStatusMessage == _availableCustomText
                    && PEPStatusHandler.Instance().CurrentPEPStatus == 1;
            }
        }

        /// <summary>
        /// The first press opens this flyout and closes the other two along with their text boxes.
        /// A press while it is already open closes the menu and sends status 1 with an empty
        /// message. Marking the preview handled stops WPF from raising the bubbling MouseDown for
        /// the same press.
        /// </summary>
        private async void menuAvailable_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            if (!this._showMenuAvailable) {
                AwayCustomTextBoxVisible = false;
                DndCustomTextBoxVisible = false;
                ShowMenuAway = false;
                ShowMenuDnd = false;
                ShowMenuAvailable = true;
            } else {
                CloseMenu();
                await PEPStatusHandler.Instance().SetPEPStateAsync(1, "", PresenceStateSourceType.Manually);
            }
            e.Handled = true;
        }

        private async void submenuAvailable_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            // The sender must be a Grid whose Tag holds the menu item, otherwise the cast throws.
            // A null Tag does nothing.
            Model.Other.PresenceMenuItem menuitem = (Model.Other.PresenceMenuItem)((Grid)sender).Tag;
            if (menuitem != null) {
                CloseMenu();
                // The menu closes and the highlight moves to the chosen item before the send is
                // awaited, so the view changes whatever the send's outcome.
                DeactivateAllMenuItems();
                menuitem.Active = true;
                await PEPStatusHandler.Instance().SetPEPStateAsync(1, menuitem.Label, PresenceStateSourceType.Manually);
            }
        }

        /// <summary>
        /// The text box lives inside the flyout's control template, so it can only be reached by
        /// name through Template.FindName after that template has been applied.
        /// </summary>
        private void submenuAvailableCustomMessage_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            AvailableCustomTextBoxVisible = true;
            TextBox textBoxAvailableMessage = (TextBox)this.flyoutAvailableControl.Template.FindName("textBoxAvailableMessage", this.flyoutAvailableControl);
            textBoxAvailableMessage.Focus();
            textBoxAvailableMessage.SelectAll();
        }

        /// <summary>
        /// Only Return acts, and the event is not marked handled. The message is written to the
        /// backing field without PropertyChanged, so AvailableCustomTextActive reflects it once
        /// OpenMenu raises its change.
        /// </summary>
        private async void textBoxAvailableMessage_PreviewKeyDown(object sender, KeyEventArgs e) {
            switch (e.Key) {
                case Key.Return:
                    CloseMenu();
                    string message = ((TextBox)sender).Text;
                    this._availableCustomText = message;
                    await PEPStatusHandler.Instance().SetPEPStateAsync(1, message, PresenceStateSourceType.Manually);
                    break;
            }
        }

        /// <summary>
        /// Sends whatever the two-way binding last pushed from the text box into
        /// AvailableCustomText, which can be an empty string.
        /// </summary>
        private async void btnSetAvailableMessage_Click(object sender, RoutedEventArgs e) {
            CloseMenu();
            await PEPStatusHandler.Instance().SetPEPStateAsync(1, AvailableCustomText, PresenceStateSourceType.Manually);
        }


        #endregion

        #region Away Flyout

        public ObservableCollection<Model.Other.PresenceMenuItem> SubmenuAwayItems {
            get { return _submenuAwayItems; }
        }

        public bool ShowMenuAway {
            get {
                return _showMenuAway;
            }
            set {
                _showMenuAway = value;
                OnPropertyChanged("ShowMenuAway");
            }
        }

        public bool AwayActive {
            get {
                return string.IsNullOrWhiteSpace(PEPStatusHandler.Instance().CurrentPEPStatusMessage) && PEPStatusHandler.Instance().CurrentPEPStatus == 2;
            }
        }

        public double SubMenuAwayHeight {
            get { return _subMenuAwayHeight; }
            set {
                _subMenuAwayHeight = value;
                OnPropertyChanged("SubMenuAwayHeight");
            }
        }

        public bool AwayCustomTextBoxVisible {
            get { return _awayCustomTextBoxVisible; }
            set {
                _awayCustomTextBoxVisible = value;
                OnPropertyChanged("AwayCustomTextBoxVisible");
            }
        }

        public string AwayCustomText {
            get { return _awayCustomText; }
            set {
                _awayCustomText = value;
                OnPropertyChanged("AwayCustomText");
            }
        }

        public bool AwayCustomTextActive {
            get {
                return !string.IsNullOrWhiteSpace(_awayCustomText)
                    && PEPStatusHandler.Instance().CurrentPEPStatusMessage == _awayCustomText
                    && PEPStatusHandler.Instance().CurrentPEPStatus == 2;
            }
        }

        /// <summary>
        /// Same open-then-send toggle as the Available flyout, but it closes the Available and Dnd
        /// flyouts and sends status 2 with an empty message.
        /// </summary>
        private async void menuAway_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            if (!this._showMenuAway) {
                AvailableCustomTextBoxVisible = false;
                DndCustomTextBoxVisible = false;
                ShowMenuAvailable = false;
                ShowMenuDnd = false;
                ShowMenuAway = true;
            } else {
                CloseMenu();
                await PEPStatusHandler.Instance().SetPEPStateAsync(2, "", PresenceStateSourceType.Manually);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same selection flow as the Available presets, sending the item's label with status 2.
        /// </summary>
        private async void submenuAway_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            Model.Other.PresenceMenuItem menuitem = (Model.Other.PresenceMenuItem)((Grid)sender).Tag;
            if (menuitem != null) {
                CloseMenu();
                DeactivateAllMenuItems();
                menuitem.Active = true;
                await PEPStatusHandler.Instance().SetPEPStateAsync(2, menuitem.Label, PresenceStateSourceType.Manually);
            }
        }

        /// <summary>
        /// Finds the away text box by name in flyoutAwayControl's template, then focuses it and
        /// selects its text for overwriting.
        /// </summary>
        private void submenuAwayCustomMessage_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            AwayCustomTextBoxVisible = true;
            TextBox textBoxAwayMessage = (TextBox)this.flyoutAwayControl.Template.FindName("textBoxAwayMessage", this.flyoutAwayControl);
            textBoxAwayMessage.Focus();
            textBoxAwayMessage.SelectAll();
        }

        /// <summary>
        /// Return stores the text in the backing field without notification and sends it with
        /// status 2.
        /// </summary>
        private async void textBoxAwayMessage_PreviewKeyDown(object sender, KeyEventArgs e) {
            switch (e.Key) {
                case Key.Return:
                    CloseMenu();
                    string message = ((TextBox)sender).Text;
                    this._awayCustomText = message;
                    await PEPStatusHandler.Instance().SetPEPStateAsync(2, message, PresenceStateSourceType.Manually);
                    break;
            }
        }

        /// <summary>
        /// Sends the bound AwayCustomText with status 2.
        /// </summary>
        private async void btnSetAwayMessage_Click(object sender, RoutedEventArgs e) {
            CloseMenu();
            await PEPStatusHandler.Instance().SetPEPStateAsync(2, AwayCustomText, PresenceStateSourceType.Manually);
        }

        #endregion

        #region Dnd Flyout

        public ObservableCollection<Model.Other.PresenceMenuItem> SubmenuDndItems {
            get { return _submenuDndItems; }
        }

        public bool ShowMenuDnd {
            get {
                return _showMenuDnd;
            }
            set {
                _showMenuDnd = value;
                OnPropertyChanged("ShowMenuDnd");
            }
        }

        public bool DndActive {
            get {
                return string.IsNullOrWhiteSpace(PEPStatusHandler.Instance().CurrentPEPStatusMessage) && PEPStatusHandler.Instance().CurrentPEPStatus == 3;
            }
        }

        public double SubMenuDndHeight {
            get { return _subMenuDndHeight; }
            set {
                _subMenuDndHeight = value;
                OnPropertyChanged("SubMenuDndHeight");
            }
        }

        public bool DndCustomTextBoxVisible {
            get { return _dndCustomTextBoxVisible; }
            set {
                _dndCustomTextBoxVisible = value;
                OnPropertyChanged("DndCustomTextBoxVisible");
            }
        }

        public string DndCustomText {
            get { return _dndCustomText; }
            set {
                _dndCustomText = value;
                OnPropertyChanged("DndCustomText");
            }
        }

        public bool DndCustomTextActive {
            get {
                return !string.IsNullOrWhiteSpace(_dndCustomText)
                    && PEPStatusHandler.Instance().CurrentPEPStatusMessage == _dndCustomText
                    && PEPStatusHandler.Instance().CurrentPEPStatus == 3;
            }
        }

        /// <summary>
        /// Same toggle as the other flyouts, for status 3; it closes the Available and Away flyouts
        /// first.
        /// </summary>
        private async void menuDnd_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            if (!this._showMenuDnd) {
                AvailableCustomTextBoxVisible = false;
                AwayCustomTextBoxVisible = false;
                ShowMenuAvailable = false;
                ShowMenuAway = false;
                ShowMenuDnd = true;
            } else {
                CloseMenu();
                await PEPStatusHandler.Instance().SetPEPStateAsync(3, "", PresenceStateSourceType.Manually);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same selection flow, sending the item's label with status 3.
        /// </summary>
        private async void submenuDnd_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            Model.Other.PresenceMenuItem menuitem = (Model.Other.PresenceMenuItem)((Grid)sender).Tag;
            if (menuitem != null) {
                CloseMenu();
                DeactivateAllMenuItems();
                menuitem.Active = true;
                await PEPStatusHandler.Instance().SetPEPStateAsync(3, menuitem.Label, PresenceStateSourceType.Manually);
            }
        }

        /// <summary>
        /// Finds the Dnd text box by name in flyoutDndControl's template, then focuses it and
        /// selects its text for overwriting.
        /// </summary>
        private void submenuDndCustomMessage_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            DndCustomTextBoxVisible = true;
            TextBox textBoxDndMessage = (TextBox)this.flyoutDndControl.Template.FindName("textBoxDndMessage", this.flyoutDndControl);
            textBoxDndMessage.Focus();
            textBoxDndMessage.SelectAll();
        }

        /// <summary>
        /// Return stores the text in the backing field without notification and sends it with
        /// status 3.
        /// </summary>
        private async void textBoxDndMessage_PreviewKeyDown(object sender, KeyEventArgs e) {
            switch (e.Key) {
                case Key.Return:
                    CloseMenu();
                    string message = ((TextBox)sender).Text;
                    this._dndCustomText = message;
                    await PEPStatusHandler.Instance().SetPEPStateAsync(3, message, PresenceStateSourceType.Manually);
                    break;
            }
        }

        /// <summary>
        /// Sends the bound DndCustomText with status 3.
        /// </summary>
        private async void btnSetDndMessage_Click(object sender, RoutedEventArgs e) {
            CloseMenu();
            await PEPStatusHandler.Instance().SetPEPStateAsync(3, DndCustomText, PresenceStateSourceType.Manually);
        }

        #endregion

        #region Show/Hide PresenceMenu
        /// <summary>
        /// Sets IgnoreKeyPress and subscribes OnKeyPress so Escape arrives through the hub;
        /// CloseMenu undoes both. Each OpenMenu needs a matching CloseMenu, because a second
        /// OpenMenu adds a second subscription and one CloseMenu removes only one.
        /// </summary>
        public void OpenMenu() {
            this._applicationBase.IgnoreKeyPress = true;
            this._applicationBase.EVENTS.KeyPress += this.OnKeyPress;
            this.Visibility = Visibility.Visible;
            // If the current message matches no preset label in the current status's list, it is
            // copied into that flyout's custom text so the box shows it. For example, status 2
            // with "Back at 3" and no such away preset sets AwayCustomText to "Back at 3".
            // Matching uses exact string equality, and a status other than 1, 2 or 3 copies
            // nothing.
            switch(PEPStatusHandler.Instance().CurrentPEPStatus) {
                case 1:
                    // A variable declared in one switch case is in scope for the whole switch, so
                    // the later cases reassign matched instead of declaring it again.
                    bool matched = false;
                    foreach (Model.Other.PresenceMenuItem submenuItem in _submenuAvailableItems) {
                        if (submenuItem.Label == PEPStatusHandler.Instance().CurrentPEPStatusMessage) {
                            matched = true;
                            break;
                        }
                    }
                    if (!matched) {
                        AvailableCustomText = PEPStatusHandler.Instance().CurrentPEPStatusMessage;
                    }
                    break;
                case 2:
                    matched = false;
                    foreach (Model.Other.PresenceMenuItem submenuItem in _submenuAwayItems) {
                        if (submenuItem.Label == PEPStatusHandler.Instance().CurrentPEPStatusMessage) {
                            matched = true;
                            break;
                        }
                    }
                    if (!matched) {
                        AwayCustomText = PEPStatusHandler.Instance().CurrentPEPStatusMessage;
                    }
                    break;
                case 3:
                    matched = false;
                    foreach (Model.Other.PresenceMenuItem submenuItem in _submenuDndItems) {
                        if (submenuItem.Label == PEPStatusHandler.Instance().CurrentPEPStatusMessage) {
                            matched = true;
                            break;
                        }
                    }
                    if (!matched) {
                        DndCustomText = PEPStatusHandler.Instance().CurrentPEPStatusMessage;
                    }
                    break;
            }
            // The *Active properties are computed with no setters, so their changes are raised by
            // hand here. Each item's Active flag is then recomputed so that only presets whose
            // label and status both match light up; duplicate labels in one list would both light
            // up.
            OnPropertyChanged("AvailableCustomTextActive");
            OnPropertyChanged("AvailableCustomText");
            OnPropertyChanged("AvailableActive");
            foreach (Model.Other.PresenceMenuItem submenuItem in _submenuAvailableItems) {
                submenuItem.Active = PEPStatusHandler.Instance().CurrentPEPStatusMessage == submenuItem.Label && PEPStatusHandler.Instance().CurrentPEPStatus == 1;
            }
            OnPropertyChanged("AwayCustomTextActive");
            OnPropertyChanged("AwayCustomText");
            OnPropertyChanged("AwayActive");
            foreach (Model.Other.PresenceMenuItem submenuItem in _submenuAwayItems) {
                submenuItem.Active = PEPStatusHandler.Instance().CurrentPEPStatusMessage == submenuItem.Label && PEPStatusHandler.Instance().CurrentPEPStatus == 2;
            }
            OnPropertyChanged("DndCustomTextActive");
            OnPropertyChanged("DndCustomText");
            OnPropertyChanged("DndActive");
            foreach (Model.Other.PresenceMenuItem submenuItem in _submenuDndItems) {
                submenuItem.Active = PEPStatusHandler.Instance().CurrentPEPStatusMessage == submenuItem.Label && PEPStatusHandler.Instance().CurrentPEPStatus == 3;
            }
        }

        /// <summary>
        /// Every status-sending handler calls this before awaiting its send, so the overlay hides
        /// at once however long the send takes. It also releases the key hook and clears
        /// IgnoreKeyPress.
        /// </summary>
        public void CloseMenu() {
            ShowMenuAvailable = false;
            ShowMenuAway = false;
            ShowMenuDnd = false;
            this.Visibility = Visibility.Collapsed;
            AvailableCustomTextBoxVisible = false;
            AwayCustomTextBoxVisible = false;
            DndCustomTextBoxVisible = false;
            this._applicationBase.EVENTS.KeyPress -= this.OnKeyPress;
            this._applicationBase.IgnoreKeyPress = false;
        }

        /// <summary>
        /// A press on the backdrop closes the menu without changing status.
        /// </summary>
        private void theWholeAreaOfScreen_MouseDown(object sender, MouseButtonEventArgs e) {
            CloseMenu();
            e.Handled = true;
        }


        #endregion

        #region Status Bar

        /// <summary>
        /// Bound by the status bar and set only from the hub's XMPP connect and disconnect events.
        /// </summary>
        public bool XMPPConnected {
            get { return _xmppConnected; }
            set {
                _xmppConnected = value;
                OnPropertyChanged("XMPPConnected");
            }
        }

        public bool SIPConnected {
            get { return _sipConnected; }
            set {
                _sipConnected = value;
                OnPropertyChanged("SIPConnected");
            }
        }

        private void btnHttpReconnect_Click(object sender, Model.Events.AppButtonClickedEventArgs e) {
        }

        private void btnXmppReconnect_Click(object sender, Model.Events.AppButtonClickedEventArgs e) {
            // The reconnect task is started but not awaited, so this handler returns at once. When
            // XmppLoginService is null, the call is skipped.
            this._applicationBase.ConnectionManager.XmppLoginService?.ReConnectAsync();
        }

        private void btnSipReconnect_Click(object sender, Model.Events.AppButtonClickedEventArgs e) {
            // Starts the SIP reconnect without awaiting it.
            this._applicationBase.ConnectionManager.SipLoginService.ReconnectAsync();
        }

        #endregion

        /// <summary>
        /// Null event args are ignored. Escape while one of the three custom text boxes has focus
        /// hides only that box and leaves the menu open. Escape with focus elsewhere closes the
        /// whole menu, and a focused TextBox with any other name does nothing.
        /// </summary>
        private void OnKeyPress(string text, KeyEventArgs e) {
            if (e == null)
                return;

            switch(e.Key) {
                case Key.Escape:
                    if (Keyboard.FocusedElement is TextBox) {
                        if (((TextBox)Keyboard.FocusedElement).Name == "textBoxAvailableMessage") {
                            AvailableCustomTextBoxVisible = false;
                        } else if (((TextBox)Keyboard.FocusedElement).Name == "textBoxAwayMessage") {
                            AwayCustomTextBoxVisible = false;
                        } else if (((TextBox)Keyboard.FocusedElement).Name == "textBoxDndMessage") {
                            DndCustomTextBoxVisible = false;
                        }
                    } else {
                        CloseMenu();
                    }
                    break;
            }
        }
    }
}
