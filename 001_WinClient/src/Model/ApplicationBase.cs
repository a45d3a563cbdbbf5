/*
 * Client-side hub that pairs the shared ApplicationBaseX instance with WPF-specific services and
 * state. The constructor starts ApplicationBaseX, and FirstAndOnlyOneInitialization then builds
 * the long-lived services (session handling, notices, hotkeys, skin, network, auto-update). Init
 * and Exit bracket each session by creating and tearing down the call service, chat notifications
 * and the OpenChat subscription. Other code reaches these services through the properties, and the
 * wait-cursor helpers drive the main window's disable layer on the UI thread.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WinClient.Model.Notifier;
using WinClient.Tools;
using WinClient.Tools.Network;
using WinClient.UIServices.Telephony;
using WinClient.UIServices.Telephony.Interfaces;
using QUAROZO.Domain.Services.AutoUpdate;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using System.Reflection;
using WinClient.View;
using WinClient.View.Notifier;
using WinClient.ViewModel;

namespace  WinClient.Model
{
    public class ApplicationBase
    {        
        /// <summary>
        /// Cancelled when ApplicationBaseX raises ApplicationShutdown; the same source is handed to
        /// ApplicationBaseX so both sides observe one shutdown signal.
        /// </summary>
        private readonly CancellationTokenSource _applicationShutdowncancellationSource = new();
        private Cursor _previousCursor;
        private bool _initDone;        
        private QUAROZO.Domain.Models.Others.ApplicationBaseX _applicationBaseX = QUAROZO.Domain.Models.Others.ApplicationBaseX.Instance();
        
        public bool IsShutdown { get; set; } = true;
        public EventWaitHandle OpenRunningWindowWaitHandle;
        public EventWaitHandle UpdateAvailableWaitHandle;
        private GlobalViewModel _globalViewModel;

        public ApplicationBase()
        {           
            _applicationBaseX.Start();
        }

        public void FirstAndOnlyOneInitialization()
        {
            // Assigned before ApplicationBaseX.FirstAndOnlyOneInitialization runs, so that call
            // already works with the shared source.
            _applicationBaseX._applicationShutdowncancellationSource = _applicationShutdowncancellationSource;
            _applicationBaseX.FirstAndOnlyOneInitialization();

            // The services created from here on are not recreated by Init or Exit; several take
            // this object or ApplicationBaseX in their constructors.
            WindowsSessionHandler = new WindowsSessionHandler(_applicationBaseX);
            ErrorHandler = new ErrorHandler();            
            PageCache = new Dictionary<string, object>();
            ViewModelCache = new Dictionary<string, object>();
            ApplicationShutdown = false;
            WindowState = WindowState.Normal;
            MinimizedToTray = false;
            AppInformationManager = new AppInformationManager(this);
            UIEVENTS = new Model.Other.UIEvents();
            HotKeys = new HotKeys(this);
            AppData = new AppData(this);
            SkinManager.LoadSkin(_applicationBaseX);
            NetworkObserver = new NetworkObserver(_applicationBaseX);
            AutoUpdate = new AutoUpdateService();
            new HeadsetController(_applicationBaseX);              
            _applicationBaseX.EVENTS.ApplicationShutdown += OnApplicationShutdown;
        }

        public void Init()
        {
            // A second Init without an Exit in between first tears the previous session down, so
            // CallService and the OpenChat handler are never doubled.
            if (_initDone)
            {
                Exit();
            }

            _applicationBaseX.Init();


            // CallService reads ApplicationBaseX.Telephony, so it is created only after
            // ApplicationBaseX.Init has run.
            CallService = new CallService(this, _applicationBaseX.Telephony);            
            ChatNotificationHandler = new ChatNotificationHandler(this);
            // Must exist before the post-login tasks raise SettingsLoaded, which initialises its pages.
            SettingsViewModel.Create(this);
            WinClient.Tools.ExtensionIconHelper.LoadExtensionsInfo();

            _applicationBaseX.EVENTS.OpenChat += OnOpenChat;
            IsShutdown = true;
            _initDone = true;
        }

        public void Exit(bool shutdown = false)
        {                        
            // Precondition: Init has run since the last Exit, because CallService is disposed
            // unconditionally and then cleared.
            CallService.Dispose();
            CallService = null;
            ChatNotificationHandler = null;                        
            // Pairs with the subscription in Init, so repeated sessions attach OpenChat only once.
            _applicationBaseX.EVENTS.OpenChat -= OnOpenChat;            
            _applicationBaseX.Exit(shutdown);
            _initDone = false;
        }

        public Window CurrentWindow { get; set; }

        public GlobalViewModel GlobalViewModel 
        { 
            get
            {
                return _globalViewModel;
            }
            set 
            { 
                _globalViewModel = value; 
            }
        }

        public Dictionary<string, object> PageCache { get; private set; }        
        public Dictionary<string, object> ViewModelCache { get; private set;  }
        public Model.Other.UIEvents UIEVENTS { get; private set; }       
        public AppData AppData { get; private set; }
        public AppInformationManager AppInformationManager { get; private set; }
        public ICallService CallService { get; private set; }
        public HotKeys HotKeys { get; private set; }
        public Skin SKIN 
        { 
            // SKIN always reflects SkinManager.Skin; the private setter discards any value.
            get => SkinManager.Skin;
            private set { }
        }
        public NetworkObserver NetworkObserver { get; private set; }
        public ChatNotificationHandler ChatNotificationHandler { get; private set; }
        public IErrorHandler ErrorHandler { get; set; }
        public WindowsSessionHandler WindowsSessionHandler { get; set; }
        public NotifierWindow NOTIFIER { get; set; }
        public AutoUpdateService AutoUpdate { get; private set; }
        public WindowState WindowState { get; set; }
        public bool MinimizedToTray { get; set; }        
        public bool ApplicationShutdown { get; set; }
        public UserControls.MainButtonBar MainButtonBar { get; set; }

        private void OnApplicationShutdown(object sender, EventArgs e)
        {
            // Cancelling signals the shared token; setting the login wait handle releases any
            // thread blocked on it, and ?. covers a handle that was never created.
            _applicationShutdowncancellationSource.Cancel();
            _applicationBaseX.WebserviceLoginWaitHandle?.Set();
        }

        private void OnOpenChat(object sender, QUAROZO.Domain.Models.Others.AppEvents.OpenChatEventArgs args)
        {
            // An OpenChat request is ignored while the main window already shows a ChatPage.
            if (Switcher.mainWindow.CurrentPageType != typeof(ChatPage))
            {
                // The async lambda becomes an async void Action, so Invoke returns at its first
                // await and the page switch happens later on the UI thread; if CreateAsync returns
                // null instead of a task, Switch receives null.
                Application.Current.Dispatcher.Invoke(new Action(async () => { Switcher.Switch(await (ChatPage.CreateAsync(this, args?.OtherParty, "") ?? Task.FromResult<ChatPage>(null))); }));
            }
        }

        public void WaitCursor(bool wait, bool disableOnly = false, string text1 = "", string text2 = "")
        {           
            // BeginInvoke queues the change without waiting, so this can be called from any thread
            // and returns before the layer updates; e.g. WaitCursor(true, false, "Saving")
            // disables the window with a wait cursor and text, and WaitCursor(false) re-enables it
            // and restores the cursor.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => WaitCursorForced(wait, disableOnly, text1, text2)));
        }

        private void WaitCursorForced(bool wait, bool disableOnly = false, string text1 = "", string text2 = "")
        {           
            Switcher.mainWindow.AppDisabled = wait;
            Switcher.mainWindow.disableLayerText1.Text = text1;
            Switcher.mainWindow.disableLayerText2.Text = text2;

            // Only a real wait (wait true, disableOnly false) saves the current cursor and shows
            // the wait cursor. Every other call takes the else branch, which restores the saved
            // cursor and clears both texts, so texts passed with disableOnly or with wait false
            // are wiped right after being set.
            if (wait && !disableOnly)
            {
                _previousCursor = Switcher.mainWindow.disableLayer.Cursor;                
                Switcher.mainWindow.disableLayer.Cursor = Cursors.Wait;
            }
            else
            {
                Switcher.mainWindow.disableLayer.Cursor = _previousCursor;
                Switcher.mainWindow.disableLayerText1.Text = string.Empty;
                Switcher.mainWindow.disableLayerText2.Text = string.Empty;
            }        
        }

        static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
