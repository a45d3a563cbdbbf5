/*
 * Builds and wires the view models behind the settings window. SettingsViewModel is obtained once
 * per UI application base through Create, which caches it, constructs each page view model with a
 * back-reference to it, and subscribes to SettingsLoaded. When that event fires, it initializes
 * the pages in a fixed order and then raises SettingsInitialized. HotKeysViewModel shows hotkeys
 * in an Id-sorted view and keeps a redirection profile id in a hotkey's ExtraData.
 * SpeeddialEditPopupViewModel buffers edits to a Kurzwahl and writes them back on request, and
 * SpeeddialsEditViewModel holds one notifying Source uri.
 */
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services;
using System;
using static WinClient.Tools.SettingTypes;
using WinClient.ViewModel.Settings;
using WinClient.Model;
using System.ComponentModel;
using System.Reflection;
using WinClient.Tools;
using QUAROZO.Domain.Models.Others;

namespace WinClient.ViewModel
{
    public class SettingsViewModel : INotifyPropertyChanged
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //
        // Schleppzeiger
        //
        private ApplicationBase _applicationBaseUI;
        /// <summary>
        /// Singleton from ApplicationBaseX.Instance(). Its EVENTS carry SettingsLoaded and
        /// SettingsInitialized, and most page view models receive it instead of the UI application
        /// base.
        /// </summary>
        private ApplicationBaseX _applicationBase;

        //
        // Einstellungen
        //
        public SettingRubrikStateType _state;

        //
        // Steuerung
        //
        private SettingPageType _aktuelleAnsicht;

        public GlobalViewModel GlobalViewModel { get => _applicationBaseUI.GlobalViewModel; }

        /// <summary>
        /// Page view models stay null until Initialize sets them. They have public setters, so an
        /// object assigned after SettingsLoaded is not initialized by this class.
        /// </summary>
        public CommonViewModel Common { get; set; }
        public AudioViewModel Audio { get; set; }
        public MessagingViewModel Messaging { get; set; }
        public DevicesViewModel Devices { get; set; }
        public InfoViewModel Info { get; set; }
        public NotificationViewModel Notification { get; set; }
        public TelephonySettingsViewModel Telephony { get; set; }
        public CallCenterSettingsViewModel CallCenter { get; set; }
        public NetworkSettingsViewModel Network { get; set; }
        public RedirectionsSettingsViewModel Redirections { get; set; }
        public AudioProfileEditViewModel AudioProfileEdit { get; set; }
        public RedirectionProfileEditViewModel RedirectionProfileEdit { get; set; }
        public ContactsSettingsViewModel Contacts { get; set; }
        public ContactSourcePropertiesViewModel ContactSourceProperties { get; set; }
        public ContactSourceSelectionViewModel ContactSourceSelection { get; set; }
        public ContactViewerViewModel ContactViewer { get; set; }
        public ConnectorsSettingsViewModel Connectors { get; set; }
        public ConnectorPropertiesViewModel ConnectorProperties { get; set; }
        public ConnectorSelectionViewModel ConnectorSelection { get; set; }
        public HotKeysViewModel HotKeys { get; set; }
        public CallbackSettingsViewModel CallbackSettings { get; set; }
        public CallRecordingSettingsViewModel CallRecordingSettings { get; set; }
        public AppsAndDevicesSettingsViewModel AppsAndDevices { get; set; }
        public OutlookCalendarSettingsViewModel OutlookCalendarSettings { get; set; }
        public OutlookAppointmentsPreviewViewModel OutlookAppointmentsPreview { get; set; }
        public KuandoBusylightSettingsViewModel KuandoBusylightSettings { get; set; }
        public TapiViewModel Tapi { get; set; }
        public DatevSettingsViewModel Datev { get; set; }

        /// <summary>
        /// Returns the instance stored under the type's full name in the UI application base's
        /// ViewModelCache, so callers sharing that application base get the same object. On a miss,
        /// the new instance is added to the cache before Initialize runs, so a Create call made
        /// while the pages are being built returns it rather than building a second one. Only this
        /// path runs Initialize; an instance made with the constructor alone still has null pages
        /// when SettingsLoaded arrives.
        /// </summary>
        public static SettingsViewModel Create(ApplicationBase applicationBaseUI)
        {
            if (applicationBaseUI.ViewModelCache.TryGetValue(typeof(SettingsViewModel).FullName, out var cachedInstance))
            {
                return (SettingsViewModel)cachedInstance;
            }
            else
            {
                var instance = new SettingsViewModel(applicationBaseUI);
                applicationBaseUI.ViewModelCache.Add(typeof(SettingsViewModel).FullName, instance);
                instance.Initialize(applicationBaseUI);
                return instance;
            }
        }

        /// <summary>
        /// Subscribes before any page exists, so the handler depends on Initialize having run
        /// before the event fires.
        /// </summary>
        public SettingsViewModel(ApplicationBase applicationBase)
        {
            _applicationBaseUI = applicationBase;
            _applicationBase = ApplicationBaseX.Instance();

            _applicationBase.EVENTS.SettingsLoaded += OnSettingsLoaded;
        }

        /// <summary>
        /// Creates every page, passing this instance as parent. Some pages take the UI application
        /// base and others the singleton. Their data is loaded later, through each page's
        /// Initialize call in OnSettingsLoaded.
        /// </summary>
        private void Initialize(ApplicationBase applicationBaseUI)
        {
            _applicationBaseUI = applicationBaseUI;
            Common = new CommonViewModel(applicationBaseUI, this);
            Audio = new AudioViewModel(applicationBaseUI, this);
            Devices = new DevicesViewModel(_applicationBase, this);
            Messaging = new MessagingViewModel(_applicationBase, this);
            Info = new InfoViewModel(_applicationBase, this);
            Notification = new NotificationViewModel(_applicationBase, this);
            Telephony = new TelephonySettingsViewModel(_applicationBase, this);
            CallCenter = new CallCenterSettingsViewModel(_applicationBase, this);
            Redirections = new RedirectionsSettingsViewModel(_applicationBase, this);
            Network = new NetworkSettingsViewModel(_applicationBase, this);
            AudioProfileEdit = new AudioProfileEditViewModel(_applicationBase, this);
            RedirectionProfileEdit = new RedirectionProfileEditViewModel(_applicationBase, this);
            Contacts = new ContactsSettingsViewModel(_applicationBase, this);
            ContactSourceProperties = new ContactSourcePropertiesViewModel(applicationBaseUI, this);
            ContactSourceSelection = new ContactSourceSelectionViewModel(applicationBaseUI, this);
            ContactViewer = new ContactViewerViewModel(applicationBaseUI, this);
            Connectors = new ConnectorsSettingsViewModel(_applicationBase, this);
            ConnectorProperties = new ConnectorPropertiesViewModel(applicationBaseUI, this);
            ConnectorSelection = new ConnectorSelectionViewModel(_applicationBase, this);
            HotKeys = new HotKeysViewModel(applicationBaseUI, this);
            CallbackSettings = new CallbackSettingsViewModel(applicationBaseUI, this);
            CallRecordingSettings = new CallRecordingSettingsViewModel(_applicationBase, this);
            AppsAndDevices = new AppsAndDevicesSettingsViewModel(_applicationBase, this);
            OutlookCalendarSettings = new OutlookCalendarSettingsViewModel(_applicationBase, this);
            OutlookAppointmentsPreview = new OutlookAppointmentsPreviewViewModel(_applicationBase, this);
            KuandoBusylightSettings = new KuandoBusylightSettingsViewModel(_applicationBase, this);
            Tapi = new TapiViewModel(_applicationBase, this);
            Datev = new DatevSettingsViewModel(_applicationBase, this);
        }

        /// <summary>
        /// Initializes the pages one after another and awaits the async ones (Info, Contacts and
        /// Connectors), so each step starts only after the previous one has finished. It then
        /// raises SettingsInitialized, which QuickSettingsViewModel uses to read Devices. Because
        /// the method is async void, an exception in any step ends it before SettingsInitialized is
        /// raised and does not reach whoever raised SettingsLoaded. Pages created in Initialize but
        /// not listed here, such as ContactViewer, Tapi or the preview page, get no Initialize call
        /// from this handler.
        /// </summary>
        private async void OnSettingsLoaded(object sender, EventArgs e)
        {
            // Each session's login creates a new instance, so this one serves its own session only.
            _applicationBase.EVENTS.SettingsLoaded -= OnSettingsLoaded;
            Common.Initialize();
            Audio.Initialize();
            Devices.Initialize();
            Messaging.Initialize();
            await Info.InitializeAsync();
            Notification.Initialize();
            Telephony.Initialize();
            CallCenter.Initialize();
            Redirections.Initialize();
            Network.Initialize();
            AudioProfileEdit.Initialize();
            RedirectionProfileEdit.Initialize();
            await Contacts.InitializeAsync();
            await Connectors.InitializeAsync();
            HotKeys.Initialize();
            CallbackSettings.Initialize();
            CallRecordingSettings.Initialize();
            AppsAndDevices.Initialize();
            KuandoBusylightSettings.Initialize();
            Datev.Initialize();

            _applicationBase.EVENTS.RaiseSettingsInitialized(new EventArgs());
        }

        ////// settings
        public SettingRubrikStateType State
        {
            get
            {
                return this._state;
            }
            // Only writes through State raise the notification; assigning the public _state field
            // directly leaves bindings on the old value.
            set
            {
                this._state = value;
                OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// gibt die aktuell angezeigte Ansicht im Settingsfenster preis.
        /// </summary>
        public SettingPageType AktuelleAnsicht
        {
            get
            {
                return _aktuelleAnsicht;
            }
            set
            {
                _aktuelleAnsicht = value;
                // Runs before the notification, so it happens while bindings still show the
                // previous page.
                FocusHelper.TriggerFocusLost();
                OnPropertyChanged("AktuelleAnsicht");
            }
        }

        /// <summary>
        /// Read from the singleton on every get with no change notification, so bindings pick up a
        /// new value only when something else refreshes them.
        /// </summary>
        public bool IsCallCenterAgent { get => _applicationBase.IsCallCenterAgent; }

        ////// INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// _applicationBase here is the UI ApplicationBase, not the ApplicationBaseX singleton. It
    /// supplies the hotkey list and saves hotkeys.
    /// </summary>
    public class HotKeysViewModel : INotifyPropertyChanged
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ApplicationBase _applicationBase;
        public SettingsViewModel _baseViewModel;
        /// <summary>
        /// Sorted view over _hotKeysRaw for display. _hotKeysRaw keeps load order, and
        /// GetHotKeyForShortcut searches in that order.
        /// </summary>
        private System.Windows.Data.CollectionView _hotKeys;
        private System.Collections.ObjectModel.ObservableCollection<QUAROZO.Domain.Models.Others.HotKey> _hotKeysRaw;
        private QUAROZO.Domain.Models.Others.HotKey _currentHotKey;
        public System.Collections.ObjectModel.ObservableCollection<QUAROZO.Domain.Models.Others.RedirectionProfile> RedirectionProfiles { get => _redirectionProfiles; }
        private System.Collections.ObjectModel.ObservableCollection<QUAROZO.Domain.Models.Others.RedirectionProfile> _redirectionProfiles = new System.Collections.ObjectModel.ObservableCollection<QUAROZO.Domain.Models.Others.RedirectionProfile>();
        private long _currentRedirectionProfileId;
        private string _shortcut;
        private bool _alreadyInUse;
        private string _alreadyInUseFunction;

        public HotKeysViewModel(ApplicationBase applicationBase, SettingsViewModel baseViewModel)
        {
            _applicationBase = applicationBase;
            _baseViewModel = baseViewModel;
            _hotKeysRaw = new System.Collections.ObjectModel.ObservableCollection<QUAROZO.Domain.Models.Others.HotKey>();
            // GetDefaultView returns the collection's shared default view, so every binding to
            // _hotKeysRaw sees this Id sort.
            _hotKeys = (System.Windows.Data.CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(_hotKeysRaw);
            _hotKeys.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Ascending));
        }

        public void Initialize()
        {
            FillHotkeyList();
            FillRedirectionProfileList();
        }


        public System.Windows.Data.CollectionView HotKeys
        {
            get
            {
                return _hotKeys;
            }
        }

        /// <summary>
        /// Appends each hotkey from the service without clearing first, so a second call adds the
        /// whole list again.
        /// </summary>
        public void FillHotkeyList()
        {
            foreach (var hotkey in _applicationBase.HotKeys.GetList())
            {
                _hotKeysRaw.Add(hotkey);
            }
        }

        /// <summary>
        /// Replaces the profiles only when the helper returns non-null; a null result keeps the
        /// previous list. Clearing and refilling keeps the same collection object, so bindings to
        /// RedirectionProfiles stay attached.
        /// </summary>
        public void FillRedirectionProfileList()
        {
            var temp = QUAROZO.Domain.Utilities.RedirectionHelper.GetRedirectionProfiles();
            if (temp != null)
            {
                _redirectionProfiles.Clear();
                foreach (var profile in temp)
                {
                    _redirectionProfiles.Add(profile);
                }
            }
        }

        /// <summary>
        /// Linear search with an exact, case-sensitive comparison. It returns the first match in
        /// load order, or null if none; a null shortcut matches a hotkey whose Shortcut is null.
        /// </summary>
        public QUAROZO.Domain.Models.Others.HotKey GetHotKeyForShortcut(string shortcut)
        {
            foreach (var item in _hotKeysRaw)
            {
                if (item.Shortcut == shortcut)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// True only for the three call-divert toggle ids, and false when no hotkey is selected.
        /// </summary>
        public bool IsHotKeyTypeRedirection { get => _currentHotKey != null && (_currentHotKey.Id == QUAROZO.Domain.Models.Others.KeyEventName.ToggleCallDivertConstant || _currentHotKey.Id == QUAROZO.Domain.Models.Others.KeyEventName.ToggleCallDivertOfflineConstant || _currentHotKey.Id == QUAROZO.Domain.Models.Others.KeyEventName.ToggleCallDivertBusyConstant); }

        public QUAROZO.Domain.Models.Others.HotKey CurrentHotKey
        {
            get
            {
                return _currentHotKey;
            }
            set
            {
                _currentHotKey = value;
                OnPropertyChanged("CurrentHotKey");
                OnPropertyChanged("IsHotKeyTypeRedirection");
                // Parses ExtraData as the profile id: null or whitespace gives 0 and "42" gives
                // 42. Text that is not a long throws into the empty catch, so the previous id
                // stays. The field is written directly, so selecting a hotkey does not save it.
                if (_currentHotKey == null || string.IsNullOrWhiteSpace(_currentHotKey.ExtraData))
                {
                    _currentRedirectionProfileId = 0;
                }
                else
                {
                    try
                    {
                        _currentRedirectionProfileId = Convert.ToInt64(_currentHotKey.ExtraData);
                    }
                    catch (Exception)
                    {
                    }
                }
                OnPropertyChanged("CurrentRedirectionProfileId");
            }
        }

        public long CurrentRedirectionProfileId
        {
            get
            {
                return _currentRedirectionProfileId;
            }
            // Requires a selected hotkey. Stores the id back as text, e.g. 42 becomes "42", and
            // saves the hotkey immediately, so every change from the binding is persisted.
            set
            {
                _currentRedirectionProfileId = value;
                OnPropertyChanged("CurrentRedirectionProfileId");
                _currentHotKey.ExtraData = Convert.ToString(_currentRedirectionProfileId);
                _applicationBase.HotKeys.SaveHotKey(_currentHotKey);
            }
        }

        /// <summary>
        /// Shortcut, AlreadyInUse and AlreadyInUseFunction are plain notifying properties; nothing
        /// in this class sets or reads them.
        /// </summary>
        public string Shortcut
        {
            get
            {
                return _shortcut;
            }
            set
            {
                _shortcut = value;
                OnPropertyChanged("Shortcut");
            }
        }

        public bool AlreadyInUse
        {
            get
            {
                return _alreadyInUse;
            }
            set
            {
                _alreadyInUse = value;
                OnPropertyChanged("AlreadyInUse");
            }
        }

        public string AlreadyInUseFunction
        {
            get
            {
                return _alreadyInUseFunction;
            }
            set
            {
                _alreadyInUseFunction = value;
                OnPropertyChanged("AlreadyInUseFunction");
            }
        }

        ////// INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Edit buffer for one Kurzwahl. Assigning Speeddial copies its fields into separate edit
    /// fields that bindings change, and UpdateSpeeddialAsync writes them back into the same object.
    /// </summary>
    public class SpeeddialEditPopupViewModel : INotifyPropertyChanged
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //
        // Daten
        //
        private Kurzwahl _oldSpeeddial;
        private Kurzwahl _speeddial;
        private string _label;
        private string _number;
        private string _jabberID;
        private bool _dialnow;
        private bool _intern;

        public SpeeddialEditPopupViewModel()
        {
        }

        /// <summary>
        /// Snapshot of the values from before the last UpdateSpeeddialAsync call; null until that
        /// method has run.
        /// </summary>
        public Kurzwahl OldSpeeddial
        {
            get
            {
                return _oldSpeeddial;
            }
        }

        public Kurzwahl Speeddial
        {
            get
            {
                return _speeddial;
            }
            set
            {
                _speeddial = value;
                // The value must be non-null because its fields are read at once. Every copied
                // field raises its own notification so the bindings refresh.
                _label = value.Bezeichnung;
                _number = value.Number;
                _jabberID = value.Jid;
                _intern = value.Intern;
                _dialnow = value.Dialnow;
                OnPropertyChanged("Speeddial");
                OnPropertyChanged("Intern");
                OnPropertyChanged("Dialnow");
                OnPropertyChanged("JabberID");
                OnPropertyChanged("Number");
                OnPropertyChanged("Label");
            }
        }

        /// <summary>
        /// Runs synchronously and requires Speeddial to be set. It first snapshots the current
        /// values into a new OldSpeeddial, then copies the edit fields into the Kurzwahl in place,
        /// so any holder of that object sees the edits. A null JabberID is stored as an empty Jid.
        /// </summary>
        public void UpdateSpeeddialAsync()
        {
            _oldSpeeddial = new Kurzwahl()
            {
                Bezeichnung = _speeddial.Bezeichnung,
                Number = _speeddial.Number,
                Intern = _speeddial.Intern,
                Dialnow = _speeddial.Dialnow,
            };
            _oldSpeeddial.SetJid(_speeddial.Jid);

            _speeddial.Bezeichnung = _label;
            _speeddial.Number = _number;
            _speeddial.Intern = _intern;
            _speeddial.Dialnow = _dialnow;
            _speeddial.SetJid(_jabberID ?? string.Empty);

            // Platzhalter becomes true only when label, number and Jid are all null or whitespace,
            // e.g. a fully cleared entry, and false otherwise.
            if (string.IsNullOrWhiteSpace(_speeddial.Bezeichnung) && string.IsNullOrWhiteSpace(_speeddial.Number) && string.IsNullOrWhiteSpace(_speeddial.Jid))
            {
                _speeddial.Platzhalter = true;
            }
            else
            {
                _speeddial.Platzhalter = false;
            }
        }

        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
                OnPropertyChanged("Label");
            }
        }
        public string Number
        {
            get
            {
                return _number;
            }
            set
            {
                // Trimmed on assignment, e.g. " 0301 " becomes "0301". A null value throws on
                // Trim, so bindings must supply a string; Label, by contrast, is stored untrimmed.
                _number = value.Trim();
                OnPropertyChanged("Number");
            }
        }
        public string JabberID
        {
            get
            {
                return _jabberID;
            }
            set
            {
                // Trimmed like Number, with the same requirement that the value is not null.
                _jabberID = value.Trim();
                OnPropertyChanged("JabberID");
            }
        }

        public bool Dialnow
        {
            get
            {
                return _dialnow;
            }
            set
            {
                _dialnow = value;
                OnPropertyChanged("Dialnow");
            }
        }

        public bool Intern
        {
            get
            {
                return _intern;
            }
            set
            {
                _intern = value;
                OnPropertyChanged("Intern");
            }
        }

        ////// INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Exposes a single notifying Source uri; nothing else in this class uses it.
    /// </summary>
    public class SpeeddialsEditViewModel : INotifyPropertyChanged
    {
        private Uri _source;

        public Uri Source { get => _source; set
            {
                _source = value;
                OnPropertyChanged("Source");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
