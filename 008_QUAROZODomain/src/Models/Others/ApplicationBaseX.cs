using System;
using System.Collections.Generic;
using System.Threading;
using OutlookInterop;
using PluginBase;
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Rest;
using QUAROZO.Domain.Services.Audio;
using QUAROZO.Domain.Services.Datev;
using QUAROZO.Domain.Services.IPC;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Domain.Services.Others;
using QUAROZO.Domain.Services.Outlook;
using QUAROZO.Domain.Services.Phone;
using QUAROZO.Domain.Services.Sip;
using QUAROZO.Domain.Services.Speeddials;
using QUAROZO.Domain.Services.Tapi;
using QUAROZO.Domain.Utilities;
using CallCenterService = QUAROZO.Domain.Services.CallCenter.CallCenter;
using CallHistoryService = QUAROZO.Domain.Services.CallHistory.CallHistory;
using SettingsService = QUAROZO.Domain.Services.Settings.Settings;
using VoicemessageHandler = QUAROZO.Domain.Services.CallHistory.VoicemessageHandler;

namespace QUAROZO.Domain.Models.Others
{
    /// <summary>
    /// The client's hub: one instance per process holding the configuration, the session state and
    /// the services. The UI ApplicationBase calls Start (construction), FirstAndOnlyOneInitialization
    /// (once, services that live as long as the process), Init (each login, services of the
    /// session) and Exit (each logout or shutdown). Settings and DatevController are set from outside.
    /// </summary>
    public class ApplicationBaseX
    {
        private static readonly ApplicationBaseX s_instance = new ApplicationBaseX();

        public CancellationTokenSource _applicationShutdowncancellationSource = new CancellationTokenSource();
        private bool _isCtiActive;
        private bool _isCtiForced;
        private bool _isMicroMuted;

        private ApplicationBaseX()
        {
            CONFIG = AppConfig.Load(AppDomain.CurrentDomain.BaseDirectory + "config.ini");
        }

        public static ApplicationBaseX Instance()
        {
            return s_instance;
        }

        #region Configuration and process state

        public AppConfig CONFIG { get; }
        public AppEvents EVENTS { get; private set; }
        public Dictionary<string, string> ARGS { get; } = new Dictionary<string, string>();
        public string ProductCode { get; set; }
        public int SupportedRestVersion => 230;
        public LoggerService LoggerService { get; set; }
        public int LogLevelBeyondDebug { get; set; }
        public CancellationToken ApplicationShutdowncancellationToken => _applicationShutdowncancellationSource.Token;
        public EventWaitHandle WebserviceLoginWaitHandle { get; set; }
        public bool IsTheVeryFirstStartAfterUpdate { get; set; }
        public bool IsTheVeryFirstRun { get; set; }
        public bool AppClosing { get; set; }
        public bool IgnoreKeyPress { get; set; }
        public bool SettingsLoaded { get; set; }

        #endregion

        #region Session state

        public string MyUsername { get; set; }
        public string MyNumber { get; set; }
        public Jid MyJid { get; set; }
        public string MyHumanReadableName { get; set; }
        public string MyServer { get; set; }
        public string MyContext { get; set; }
        public string MyXmppServer { get; set; }
        public string MyXmppUsername { get; set; }
        public ParticipantInfo ParticipantInfo { get; set; }
        public RESTVersionInfo RESTVersion { get; set; }
        public bool HttpConnected { get; set; }
        public bool XmppConnected { get; set; }
        public bool SipConnected { get; set; }
        public bool IsCallCenterAgent { get; set; }
        public RedirectionProfile CurrentRedirectionSettings { get; set; }
        public bool AutoRedirectionLocked { get; set; }
        public Kontakt AktuellerKontakt { get; set; }
        public TimelineItem.FilterType AktuellerVerlaufFilter { get; set; }
        public CtiCallDeviceType CtiCallDevice { get; set; }
        public bool IsCtiTemporaryDisabled { get; set; }

        // The flags below are shown by the view models, which learn of changes via SettingChanged.
        public bool IsCtiActive
        {
            get => _isCtiActive;
            set { _isCtiActive = value; EVENTS?.RaiseSettingChanged(nameof(IsCtiActive)); }
        }

        public bool IsCtiForced
        {
            get => _isCtiForced;
            set { _isCtiForced = value; EVENTS?.RaiseSettingChanged(nameof(IsCtiForced)); }
        }

        public bool IsMicroMuted
        {
            get => _isMicroMuted;
            set { _isMicroMuted = value; EVENTS?.RaiseSettingChanged(nameof(IsMicroMuted)); }
        }

        /// <summary>
        /// Calls go through CTI when the user chose it or it is forced, unless the current call was
        /// put on the app.
        /// </summary>
        public bool IsCTI => (IsCtiActive || IsCtiForced) && !IsCtiTemporaryDisabled;

        #endregion

        #region Services

        public SettingsService Settings { get; set; }
        public PluginManager PluginManager { get; private set; }
        public ConnectionManager ConnectionManager { get; private set; }
        public SIPInterface SIPInterface { get; private set; }
        public XMPPInterface XMPPInterface { get; private set; }
        public AudioDeviceService AudioDeviceService { get; private set; }
        public HeadsetWrapper HeadsetWrapper { get; private set; }
        public OutlookWrapper OutlookWrapper { get; private set; }
        public TapiService TAPI { get; private set; }

        // IPC with the Outlook add-in and the DATEV wrapper: each side listens on its own port name.
        public SocketServer OutlookSink { get; private set; }
        public SocketClient OutlookPlug { get; private set; }
        public SocketServer DatevSink { get; private set; }
        public SocketClient DatevPlug { get; private set; }

        public Telephony Telephony { get; private set; }
        public PresenceHandler PresenceHandler { get; private set; }
        public ChatHandler ChatHandler { get; private set; }
        public XMPPHandler XMPPHandler { get; private set; }
        public RosterManager RosterManager { get; private set; }
        public HistorieHandler HistorieHandler { get; private set; }
        public KontaktVerlaufHandler KontaktVerlaufHandler { get; private set; }
        public RedirectionHelper RedirectionHelper { get; private set; }
        public SpeeddialHandler SpeeddialHandler { get; private set; }
        public CallHistoryService CallHistory { get; private set; }
        public VoicemessageHandler VoicemessageHandler { get; private set; }
        public CallCenterService CallCenter { get; private set; }
        public OutlookHandler OutlookHandler { get; private set; }
        public OutlookCalendarPresence OutlookCalendarPresence { get; private set; }
        public BusyLightController BusyLightController { get; private set; }
        public DatevController DatevController { get; set; }

        #endregion

        /// <summary>
        /// Creates what the rest of the start relies on: the events, the Outlook connection and
        /// the IPC endpoints.
        /// </summary>
        public void Start()
        {
            EVENTS = new AppEvents();
            OutlookWrapper = new OutlookWrapper();
            OutlookPlug = new SocketClient("outlookAddinPort");
            DatevPlug = new SocketClient("DatevWrapperPort");
        }

        /// <summary>
        /// Services that live as long as the process; the plug-ins are loaded and the auto login
        /// runs right after this.
        /// </summary>
        public void FirstAndOnlyOneInitialization()
        {
            PluginManager = new PluginManager(CONFIG.WhitelabelCompanyNameShort, CONFIG.WhitelabelProductName);
            AudioDeviceService = new AudioDeviceService();
            HeadsetWrapper = new HeadsetWrapper();
            SIPInterface = new SIPInterface();
            XMPPInterface = new XMPPInterface();
            ConnectionManager = new ConnectionManager();
            TAPI = new TapiService(this);
        }

        /// <summary>
        /// Services of one login session, created before the UI's call service and the post-login
        /// tasks use them.
        /// </summary>
        public void Init()
        {
            Telephony = new Telephony();
            PresenceHandler = new PresenceHandler();
            ChatHandler = new ChatHandler();
            XMPPHandler = new XMPPHandler(PresenceHandler, ChatHandler);
            RosterManager = new RosterManager();
            HistorieHandler = new HistorieHandler();
            KontaktVerlaufHandler = new KontaktVerlaufHandler();
            RedirectionHelper = new RedirectionHelper();
            SpeeddialHandler = new SpeeddialHandler();
            CallHistory = new CallHistoryService();
            VoicemessageHandler = new VoicemessageHandler();
            // CallCenter's Dispose stops only the fast poll; its 60-second poll and screen-lock
            // handler run on, so one instance serves every session.
            CallCenter ??= new CallCenterService();
            // A stopped listener does not restart, so each session gets its own.
            OutlookSink = new SocketServer("outlookClientPort");
            DatevSink = new SocketServer("DatevClientPort");
            OutlookHandler = new OutlookHandler();
            OutlookCalendarPresence = new OutlookCalendarPresence();
            BusyLightController = new BusyLightController();
        }

        /// <summary>
        /// Ends the server session state before the UI disconnects XMPP and SIP.
        /// </summary>
        public void Disconnect()
        {
            CallCenter?.StopPolling();
            WebserviceLoginWaitHandle?.Reset();
            IsCallCenterAgent = false;
            CurrentRedirectionSettings = null;
        }

        /// <summary>
        /// Releases the services of the session; the Outlook listener started by OutlookHandler.Init
        /// stops with them, and the DATEV one with DatevController (the post-login tasks make a new one).
        /// </summary>
        public void Exit(bool shutdown)
        {
            Telephony?.Dispose();
            SpeeddialHandler?.Dispose();
            CallHistory?.Dispose();
            VoicemessageHandler?.Dispose();
            CallCenter?.Dispose();
            RedirectionHelper?.Dispose();
            OutlookHandler?.Dispose();
            OutlookCalendarPresence?.Dispose();
            BusyLightController?.Dispose();
            OutlookSink?.Stop();
            DatevController?.Dispose();
            DatevController = null;
        }
    }
}
