/*
 * Starts the WPF client, keeps one running instance per product code and Windows user, and passes
 * protocol arguments such as callto, tel or URL links from a second launch to the first.
 * Application_Startup parses the command line into ARGS and checks a named global mutex. If
 * another instance holds that name, it writes the forwarded argument to a temp file, signals a
 * named event and exits. In the first instance, a background listener reads and deletes that file
 * and raises callto or quick-login events. Otherwise startup shows a splash, sets up logging,
 * settings, language, plugins and skin, then logs in with a stored profile or shows the login
 * window. The exit and session-ending handlers shut down the SIP and shutdown tasks, and session
 * ending can hold off Windows shutdown.
 */
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Win32;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Logging.Interfaces;
using QUAROZO.Domain.Services.Others;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using SfTechGrp.Utils.Utils;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using WinClient.Business;
using WinClient.Model;
using WinClient.Tools;
using WinClient.ViewModel;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using WinClient.View;
using Microsoft.Web.WebView2.Core;
using System.Net;
using System.Reflection;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Utilities;

namespace WinClient
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
  {
    private readonly static LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Kept in a static field so the named mutex handle stays open for the life of the process;
    /// later launches then find the name already taken.
    /// </summary>
    private static Mutex s_alreadyRunningMutex;

    /// <summary>
    /// _applicationBaseUI holds window-level state such as SKIN, GlobalViewModel and CurrentWindow,
    /// while _applicationBase is the shared singleton with ARGS, EVENTS, Settings and services.
    /// </summary>
    private ApplicationBase _applicationBaseUI;
    private ApplicationBaseX _applicationBase;

    /// <summary>
    /// HRESULT of the COMException thrown when the clipboard cannot be opened; OnUnhandledException
    /// marks it handled.
    /// </summary>
    private const int CLIPBRD_E_CANT_OPEN = unchecked((int)0x800401D0);

    #region Accessors

    public ApplicationBase ApplicationBase => _applicationBaseUI;
    public static new App Current => (App)Application.Current;

    #endregion Accessors

    /// <summary>
    /// The handler is attached first so dispatcher exceptions during startup are filtered too; the
    /// working directory is set to the install folder so relative paths resolve there whatever
    /// directory the process was started from.
    /// </summary>
    public App()
    {
      this.DispatcherUnhandledException += OnUnhandledException;
      try
      {
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
      }
      catch (System.IO.DirectoryNotFoundException)
      {
        // ignore directory not found
      }
    }

    private void OnUpdateStartupInfo(string info)
    {
      Splasher.SetStartupInfo(info);
    }

    /// <summary>
    /// Returns true when the per-user named mutex already exists, meaning another instance of the
    /// same product runs for this user.
    /// </summary>
    private static bool IsAlreadyRunning(string productCode)
    {
      bool isSingleInstance;
      string uniqueId = productCode;
      try
      {
        // The user SID makes the name per user, so several users on one machine can each run an
        // instance; if the SID cannot be read, the product code alone is used.
        string? userSID = WindowsIdentity.GetCurrent().User?.ToString() ?? string.Empty;
        uniqueId = productCode + "_" + userSID;
      }
      catch (Exception)
      {
        //Fallback to product code
      }

      try
      {
        s_alreadyRunningMutex = new Mutex(true, @"Global\running_" + uniqueId, out isSingleInstance);

        if (isSingleInstance)
        {
          // Ownership is released at once; only the existence of the named object matters, and the
          // open handle keeps it alive.
          s_alreadyRunningMutex.ReleaseMutex();
        }
        return !isSingleInstance;
      }
      catch (Exception)
      {
        //This fails if a process with a different product code is running -> that is not a problem
      }

      // Any failure counts as not running, so startup continues.
      return false;
    }

    private void Application_Exit(object sender, ExitEventArgs e)
    {
      AppCenterHelper.TrackEvent("ExitApp", null);
      // SIPInterface can be null if exit happens before it was created, so it is checked first.
      if (_applicationBase.SIPInterface != null)
      {
        _applicationBase.SIPInterface.Exit(true);
      }
    }

    private async void Application_Startup(object sender, StartupEventArgs e)
    {
      _applicationBaseUI = new ApplicationBase();
      _applicationBase = ApplicationBaseX.Instance();

      // Must be tested before the rename below, because afterwards the suffixed key no longer
      // exists and the first-start-after-update flag could not be detected.
      if (RegistryUtils.ExistsRegistryKey(Microsoft.Win32.Registry.CurrentUser, "SOFTWARE\\Quarolin_F258A2F4-4833-4FDE-B695-DA9D2178DBAD"))
      {
        _applicationBase.IsTheVeryFirstStartAfterUpdate = true;
      }

      RegistryUtils.RenameSubKey(Microsoft.Win32.Registry.CurrentUser, "SOFTWARE\\Quarolin_F258A2F4-4833-4FDE-B695-DA9D2178DBAD", "SOFTWARE\\Quarolin");


      // Has to run before the single-instance check, because
      // PreserveParamsForAlreadyRunningInstance forwards values taken from ARGS.
      HandleAppParameters(e.Args);

      string productCode = Utils.GetProductCode();

      if (IsAlreadyRunning(productCode))
      {
        try
        {
          string? userSID = WindowsIdentity.GetCurrent().User?.ToString() ?? string.Empty;
          // Same name as the event created by CreateListenerForShowingRunningAppInstance in the
          // first instance.
          string identifier = productCode + "_" + userSID;
          //Inform the already running instance about "callto"
          if (EventWaitHandle.TryOpenExisting(@"Global\" + identifier, out EventWaitHandle otherInstanceAwaitHandle))
          {
            // The file is written before the event is set, so the listener finds it as soon as it
            // wakes.
            PreserveParamsForAlreadyRunningInstance(identifier);
            otherInstanceAwaitHandle.Set();
          }
        }
        catch (Exception) { /*This fails if a process with a different product code is running -> that is not a problem*/}
        // The second launch always ends here with exit code 0, whether or not the signal reached
        // the other instance.
        Environment.Exit(0);
      }

      // Splasher
      EventWaitHandle splasherWaitHandle = new(false, EventResetMode.ManualReset);
      Splasher.Create($@"{AppDomain.CurrentDomain.BaseDirectory}Splash.png", splasherWaitHandle);
      // Blocks until the handle given to Splasher.Create is set, so ShowSplash is never called
      // earlier.
      splasherWaitHandle.WaitOne();
      Splasher.ShowSplash();

      try
      {
        if (!Directory.Exists(Constants.AppDataRoamingPath))
        {
          Directory.CreateDirectory(Constants.AppDataRoamingPath);
        }

        string tempPath = Constants.AppDataLocalPath;
        if (!Directory.Exists(Constants.AppDataLocalPath))
        {
          Directory.CreateDirectory(Constants.AppDataLocalPath);
        }
      }
      catch (Exception ex)
      {
        log.Error("", ex);
      }

      // Logging
      _applicationBase.LoggerService = new LoggerService();
      // Initial logger setup with a size of 15 and level INFO; OnSettingsLoaded later replaces
      // size and level with the stored settings.
      _applicationBase.LoggerService.Configure(_applicationBase.CONFIG.WhitelabelCompanyNameShort, _applicationBase.CONFIG.WhitelabelProductNameSanitised, 15, LoggerService.LogLevel.INFO);
      
      // NLog
      NLogConfigurator.Configure("..\\" + _applicationBase.CONFIG.WhitelabelCompanyNameShort, _applicationBase.CONFIG.WhitelabelProductNameSanitised, true, LogLevel.Info);
      NLogConfigurator.SetLogLevel(LogLevel.Info);
      log.Info("************************************************************************");
      log.Info("App will be started");
      AppDomain.CurrentDomain.FirstChanceException += delegate (object s, FirstChanceExceptionEventArgs eventArgs)
      {
        // The registry flag is read on every first-chance exception, so this logging can be
        // switched on while the app runs; messages containing NotConnectedException are never
        // logged.
        if (Convert.ToBoolean(RegistryUtils.GetRegistryValue(Microsoft.Win32.Registry.CurrentUser, Constants.RegistryPathClient, "logFirstchanceExceptions") ?? "false"))
        {
          bool skip = false;
          if (eventArgs.Exception.Message.IndexOf("NotConnectedException") != -1)
          {
            skip = true;
          }

          if (!skip)
          {
            log.Debug("FirstChanceException: " + eventArgs.Exception.ToString());
          }
        }
      };

      log.Info("Running on windows version " + Environment.OSVersion.VersionString);

      _applicationBaseUI.FirstAndOnlyOneInitialization();
      // If both flags are passed, minimize wins and micromize is ignored.
      if (_applicationBase.ARGS.ContainsKey("minimize"))
      {
        _applicationBaseUI.WindowState = WindowState.Minimized;
      }
      else if (_applicationBase.ARGS.ContainsKey("micromize"))
      {
        _applicationBaseUI.MinimizedToTray = true;
      }

      // Both handlers are attached before Settings is created and initialized, so events raised
      // from that point reach the splash and OnSettingsLoaded.
      _applicationBase.EVENTS.UpdateStartupInfo += OnUpdateStartupInfo;

      _applicationBase.EVENTS.SettingsLoaded += OnSettingsLoaded;

      // Needed later by CreateListenerForShowingRunningAppInstance, which builds the event name
      // from it.
      _applicationBase.ProductCode = productCode;
      log.Info("Version: " + _applicationBase.CONFIG.Version);

      Splasher.SetStartupInfo(Localization.GetString("StartupInfo_Starting") + " (Version " + _applicationBase.CONFIG.Version + ")");

      await InitializeAppCenter();
      Utils.RegisterProtocols();
      _applicationBase.Settings = new Settings(_applicationBase);
      _applicationBase.Settings.Initialize();

      // Language lookup order: the client registry value, then the older registry path (copied
      // forward when found), then the installed UI culture.
      string language = Convert.ToString(RegistryUtils.GetRegistryValue(Microsoft.Win32.Registry.CurrentUser, Constants.RegistryPathClient, "language") ?? "");
      if (string.IsNullOrWhiteSpace(language))
      {
        language = RegistryUtils.GetRegistrySetting("Software\\Quarolin\\TeamSIP 2go\\", "language");
        if (!string.IsNullOrWhiteSpace(language))
        {
          RegistryUtils.SetRegistryValue(Constants.RegistryPathClient, "language", language);
        }
      }

      if (string.IsNullOrWhiteSpace(language))
      {
        // Yields a three-letter code such as "deu" or "eng", the same form
        // GetCultureFrom3LetterAcronym expects from the registry.
        language = CultureInfo.InstalledUICulture.ThreeLetterISOLanguageName;
      }

      Localization.Culture = Localization.GetCultureFrom3LetterAcronym(language);
      System.Threading.Thread.CurrentThread.CurrentUICulture = Localization.Culture;
      System.Threading.Thread.CurrentThread.CurrentCulture = Localization.Culture;

      LegacySettingsHandler.Instance().BackupSettings();
      ImportSettingsHandler.Instance().ImportSettings();
      LegacySettingsHandler.PurgeLocalLegacyClientSettings();

      AppDomain.CurrentDomain.UnhandledException += delegate (Object s, UnhandledExceptionEventArgs eventArgs)
      {
        log.Fatal(eventArgs.ExceptionObject.ToString());
      };

      // Font overrides that fail are swallowed so startup continues.
      try
      {
        // make all controls use the same font when rendering a file to a picture 
        TextElement.FontFamilyProperty.OverrideMetadata(typeof(TextElement),
          new FrameworkPropertyMetadata(new FontFamily("Segoe UI")
          ));

        TextBlock.FontFamilyProperty.OverrideMetadata(typeof(TextBlock),
          new FrameworkPropertyMetadata(new FontFamily("Segoe UI")
          ));
      }
      catch
      {
      }

      RegistryUtils.RegistryCreateKey(Microsoft.Win32.Registry.CurrentUser, Constants.RegistryPathLoginProfiles);

      // Plugins

      string pluginPath = AppDomain.CurrentDomain.BaseDirectory + "plugins";
      // A negative count signals a loading error; the splash then reports 0 plugins.
      int numPlugins = _applicationBase.PluginManager.LoadPlugins(pluginPath);
      PhonebookGlobalStaticPlugin.Instance().Init(_applicationBase);
      PhonebookPrivateStaticPlugin.Instance().Init(_applicationBase);

      if (numPlugins < 0)
      {
        log.Error("Error loading plugins");
        Splasher.SetStartupInfo(Localization.GetString("StartupInfo_Plugins_Loaded").Replace("%d", "0"));
      }
      else
      {
        log.Info(Convert.ToString(numPlugins) + " plugins loaded");
        Splasher.SetStartupInfo(Localization.GetString("StartupInfo_Plugins_Loaded").Replace("%d", Convert.ToString(numPlugins)));
      }


      // Skin

      if (_applicationBaseUI.SKIN == null)
      {
        // A missing skin ends the process with exit code 0 before any view model or window is
        // created.
        log.Fatal("No skin loaded");
        Environment.Exit(0);
      }

      _applicationBaseUI.GlobalViewModel = new GlobalViewModel(_applicationBaseUI);

      // Only the first instance gets this far, so it becomes the owner of the named event that
      // later launches signal.
      CreateListenerForShowingRunningAppInstance();

      // URL
      string loginNumber = string.Empty;
      try
      {
        // FormatParameter stored the URL path Base64-encoded; it is decoded and URL-decoded here.
        // For "login?123" the split gives ["login", "123"] and loginNumber becomes "123". Errors
        // are logged and leave loginNumber empty.
        _applicationBase.ARGS.TryGetValue(Constants.PROTOCOL_URL, out string? value);

        value = VariousUtils.DecodeBase64(value);
        value = WebUtility.UrlDecode(value);
        var words = value.Split("?");
        if (words[0] == "login")
        {
          loginNumber = words[1];
        }
      }
      catch (Exception ex)
      {
        log.Error("Error processing URL", ex);
      }

      // A login link skips the stored profile, so the login window opens prefilled with that
      // number.
      var loginProfile = string.IsNullOrEmpty(loginNumber) ? LoginProfile.GetCurrentLoginProfile() : null;

      if (loginProfile == null)
      {
        // no auto login, let user type in
        LoginWindow loginWindow = new LoginWindow(_applicationBaseUI, loginNumber);
        loginWindow.Show();
      }
      else
      {
        loginProfile.DeviceId = Utils.GetDeviceId();
        // Created only if absent, before LoginAsync runs.
        if (_applicationBase.WebserviceLoginWaitHandle == null)
        {
          _applicationBase.WebserviceLoginWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
        }

        var authInfo = await _applicationBase.ConnectionManager.LoginAsync(loginProfile);
        // A null result means the automatic login failed, so an empty login window is shown
        // instead.
        if (authInfo != null)
        {
          // continue auto login
          _applicationBaseUI.Init();
          // The main window is shown before the post-login and startup tasks run, and those two
          // are awaited in order.
          MainWindow win = new MainWindow(_applicationBaseUI);
          MainWindow = win;
          win.Show();

          await Business.Startup.DoPostLoginTasksAsync(_applicationBase, loginProfile);
          await Business.Startup.DoStartupTasksAsync(_applicationBase, _applicationBaseUI, loginProfile, authInfo);
        }
        else
        {
          // login failed
          LoginWindow loginWindow = new LoginWindow(_applicationBaseUI, "");
          loginWindow.Show();
        }
      }

    }

    /// <summary>
    /// Creates the named auto-reset event that later launches signal, and starts a background loop
    /// that brings the current window to the front and handles any forwarded callto, tel or URL
    /// argument.
    /// </summary>
    private void CreateListenerForShowingRunningAppInstance()
    {
      string mutexId;
      try
      {
        string? userSID = WindowsIdentity.GetCurrent().User?.ToString() ?? string.Empty;
        if (_applicationBaseUI.OpenRunningWindowWaitHandle == null)
        {
          bool isSingleInstance2 = false;
          mutexId = _applicationBase.ProductCode + "_" + userSID;
          // createdNew reports whether this call created the name; the loop only starts when it
          // did, otherwise a warning is logged.
          _applicationBaseUI.OpenRunningWindowWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, @"Global\" + mutexId, out isSingleInstance2);

          if (isSingleInstance2)
          {
            Task.Run(() =>
            {
              while (true)
              {
                // WaitOne without a timeout blocks until another launch calls Set, so the loop
                // wakes once per launch.
                if (_applicationBaseUI.OpenRunningWindowWaitHandle.WaitOne())
                {
                  Utilities.BringToFront(_applicationBaseUI.CurrentWindow);
                  #region Callto
                  try
                  {

                    string tempPath = Constants.SystemTempPath;
                    // The file name equals the event name, matching what
                    // PreserveParamsForAlreadyRunningInstance writes in the other process.
                    if (System.IO.File.Exists(tempPath + "\\" + mutexId))
                    {
                      string callto = System.IO.File.ReadAllText(tempPath + "\\" + mutexId);
                      // Deleted right after reading, so a later wake-up without a new argument
                      // does not replay the old call.
                      System.IO.File.Delete(tempPath + "\\" + mutexId);

                      if (!string.IsNullOrWhiteSpace(callto))
                      {
                        // For "tel:123" this gives ["tel", "123"]; words[1] is the text after the
                        // first colon up to any next colon.
                        var words = callto.Split(':');
                        if (words.Length > 1)
                        {
                          if (words[0] == Constants.PROTOCOL_CALLTO || words[0] == Constants.PROTOCOL_TEL)
                          {
                            _applicationBase.EVENTS.RaiseCallto(new AppEvents.CalltoEventArgs(words[1]));
                          }
                          else if (words[0] == Constants.PROTOCOL_URL)
                          {
                            try
                            {
                              // Same decoding as at startup: Base64, then URL decoding, then split
                              // on "?" to take the login number.
                              var secondWords = WebUtility.UrlDecode(VariousUtils.DecodeBase64(words[1])).Split("?");
                              if (secondWords[0] == "login")
                              {
                                _applicationBase.EVENTS.RaiseQuickLogin(secondWords[1]);
                              }
                            }
                            catch (Exception ex)
                            {
                              log.Error("Error processing URL", ex);
                            }
                          }
                        }
                      }
                    }
                  }
                  catch (Exception ex)
                  {
                    log.Error("Error executing callto", ex);
                  }
                  #endregion

                  _applicationBaseUI.OpenRunningWindowWaitHandle.Reset();
                }
              }
            });
          }
          else
          {
            log.Warn("Eventhandle for open running app notification not created");
          }
        }
      }
      catch (Exception ex)
      {
        log.Warn("", ex);
      }
    }

    /// <summary>
    /// Picks the first non-empty argument in the order callto, tel, URL and writes it as
    /// "protocol:value" to a temp file named after uniqueId. For ARGS {tel: "123"} the file holds
    /// "tel:123".
    /// </summary>
    private void PreserveParamsForAlreadyRunningInstance(string uniqueId)
    {
      string calltoTel = string.Empty;
      if (_applicationBase.ARGS.TryGetValue(Constants.PROTOCOL_CALLTO, out string? value))
      {
        calltoTel = Constants.PROTOCOL_CALLTO + ":" + value;
      }

      // The tel and URL keys are only tried while no earlier value was found.
      if (string.IsNullOrWhiteSpace(value))
      {
        if (_applicationBase.ARGS.TryGetValue(Constants.PROTOCOL_TEL, out value))
        {
          calltoTel = Constants.PROTOCOL_TEL + ":" + value;
        }
      }

      if (string.IsNullOrWhiteSpace(value))
      {
        if (_applicationBase.ARGS.TryGetValue(Constants.PROTOCOL_URL, out value))
        {
          calltoTel = Constants.PROTOCOL_URL + ":" + value;
        }
      }


      // Open URI / Start call if protocol opening is used
      if (!string.IsNullOrWhiteSpace(calltoTel))
      {
        try
        {
          string tempPath = Constants.SystemTempPath;
          if (!System.IO.Directory.Exists(tempPath))
          {
            System.IO.Directory.CreateDirectory(tempPath);
          }
          System.IO.File.WriteAllText(tempPath + "\\" + uniqueId, calltoTel);
        }
        catch (Exception ex)
        {
          log.Error("Error preparing callto", ex);
        }
      }
    }

    /// <summary>
    /// Turns each argument into a key/value pair in ARGS with a lower-cased key; arguments without
    /// a key are skipped.
    /// </summary>
    private void HandleAppParameters(string[] args)
    {
      foreach (string para in args)
      {
        string formatedParameter = FormatParameter(para);

        // Splits on a leading "-", "--" or "/" and on "=" or ":"; limiting the split to three
        // parts keeps later delimiters inside the value.
        Regex rgxParaDelimiter = new Regex("^-{1,2}|^/|=|:", RegexOptions.IgnoreCase);
        Regex rgxRemoveQuotes = new Regex("^['\"]?(.*?)['\"]?$", RegexOptions.IgnoreCase);

        // For "-callto=123" the split gives ["", "callto", "123"]; for "-minimize" it gives ["",
        // "minimize"], stored with an empty value.
        string[] parts = rgxParaDelimiter.Split(formatedParameter, 3);

        switch (parts.Length)
        {
          case 1:
            break;
          case 2:
            _applicationBase.ARGS.Add(parts[1].ToLower(), string.Empty);
            break;
          case 3:
            // Strips one leading and one trailing quote character, so "'abc'" becomes "abc".
            parts[2] = rgxRemoveQuotes.Replace(parts[2], "$1");
            _applicationBase.ARGS.Add(parts[1].ToLower(), parts[2]);
            break;
        }
      }
    }

    private string FormatParameter(string parameter)
    {
      if (parameter.StartsWith(Constants.PROTOCOL_CALLTO + ":") || parameter.StartsWith(Constants.PROTOCOL_TEL + ":"))
      {
        parameter = parameter.Replace("/", "").Replace(" ", "").Replace("\"", "").Replace("'", "").Replace(':', '=');
      }
      else if (parameter.IndexOf("://") != -1)
      {
        int startOfPath = parameter.IndexOf(':') + 3;
        string path = parameter.Substring(startOfPath, parameter.Length - startOfPath);

        path = path.Replace("/?", "?");
        parameter = Constants.PROTOCOL_URL + "=" + VariousUtils.EncodeBase64(path);
      }

      // Every argument gets a leading dash so the delimiter regex always yields an empty first
      // part and the key in parts[1].
      parameter = "-" + parameter;
      return parameter;
    }

    private void OnSettingsLoaded(object? sender, EventArgs e)
    {
      // Missing settings fall back to LoggerService.DefaultLogfileSize and an empty level string.
      _applicationBase.LoggerService.Configure("", "", _applicationBase.Settings.GetIntValue(typeof(SettingLogfileSize)) ?? LoggerService.DefaultLogfileSize, LoggerService.String2Level(_applicationBase.Settings.GetStringValue(typeof(SettingLogLevel)) ?? string.Empty));
    }

    private async Task InitializeAppCenter()
    {
      var appCenterHelper = new AppCenterHelper();
      await appCenterHelper.InitAsync();
    }

    private void OnUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
      // Clipboard-open failures and canceled operations are marked handled; XamlParseException and
      // all other exceptions keep Handled false and follow the default dispatcher behavior.
      if (e.Exception is COMException exception && exception.ErrorCode == CLIPBRD_E_CANT_OPEN)
      {
        // "Vorgang kann nicht beendet werden - Zwischenablage kann nicht geöffnet werden"
        // kick it out, no need to crash the app
        e.Handled = true;
      }
      else if (e.Exception is XamlParseException)
      {
        // noop
      }
      else if (e.Exception is OperationCanceledException canceledException)
      {
        // Ignore operation canceled (e.g. image no longer exists)
        e.Handled = true;
      }
    }

    private async void Application_SessionEnding(object sender, SessionEndingCancelEventArgs e)
    {
      // MainWindow is null until login succeeded, so nothing is done before that.
      if (Current.MainWindow == null)
      {
        // still loading, no shutdown tasks to execute
        return;
      }
      var windowHelper = new WindowInteropHelper(Current.MainWindow);
      // The shutdown-block calls need a window handle, which EnsureHandle creates if the window
      // has none yet.
      windowHelper.EnsureHandle();

      // Either no active calls and or have shutdown tasks
      if(_applicationBase.Telephony != null)
      {
        if(_applicationBase.Telephony.HasCalls())
        {
          // With active calls the session end is canceled and the block reason stays in place.
          Utils.ShutdownBlockReasonCreate(windowHelper.Handle, Localization.GetString("Telephony_Warning_ActiveCalls"));
          e.Cancel = true;
          return;
        }
      }

      // The block reason is created before the awaited shutdown tasks and removed once they
      // finish.
      Utils.ShutdownBlockReasonCreate(windowHelper.Handle, Localization.GetString("Shutdown_Warning_TasksPending"));
      await Business.Shutdown.DoShutdownTasksAsync(_applicationBaseUI, _applicationBase);
      Utils.ShutdownBlockReasonDestroy(windowHelper.Handle);
    }
  }
}
