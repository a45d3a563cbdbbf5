/*
 * Brings the client up in two stages after login. DoPostLoginTasksAsync records the user's
 * identity, creates working folders and purges older registry data. It then opens and
 * version-checks the three local databases, migrates legacy settings, loads event connectors and
 * downloads the user's settings. DoStartupTasksAsync reads those settings to apply skin, logo,
 * feature mode, redirection and CTI options. It loads voice messages, speed dials, call history,
 * contacts and chats, sets call-center state, raises the startup events and starts the XMPP and
 * SIP connections. Splasher messages report each long step.
 */
using QUAROZO.Domain.Models.CallCenter;
using QUAROZO.Domain.Models.Database.ContactRepository;
using QUAROZO.Domain.Models.Database.DatevCallhistory;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Rest;
using RedirectionProfile = QUAROZO.Domain.Models.Others.RedirectionProfile;
using QUAROZO.Domain.Services.CallCenter;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Datev;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Domain.Services.Plugins;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using QUAROZO.Utilities;
using System;
using System.IO;
using System.Threading.Tasks;
using WinClient.Model;
using WinClient.Tools;

namespace WinClient.Business
{
    // ReSharper disable once InconsistentNaming
    internal static class Startup
    {
        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()!.DeclaringType!);

        public static async Task DoPostLoginTasksAsync(ApplicationBaseX applicationBase, LoginProfile loginProfile)
        {
            // Check integrity level
            var outlookProcessIntegritylevel = ProcessUtilities.GetProcessIntegrityLevel("outlook.exe");
            // This app's level is looked up by its lower-case AppDomain friendly name plus ".exe"
            // and compared as an int with the other process's level. A mismatch only logs a
            // warning and does not stop login.
            var appProcessIntegritylevel = (ProcessIntegrityLevel)ProcessUtilities.GetProcessIntegrityLevel((AppDomain.CurrentDomain.FriendlyName + ".exe").ToLower());
            if (outlookProcessIntegritylevel != (int)appProcessIntegritylevel)
                log.Warn("Access on Outlook contacts or calender maybe restricted due to different integrity levels between Outlook and this app");

            applicationBase.IgnoreKeyPress = false;
            // The username goes on the singleton returned by Instance(), while the JID goes on the
            // passed applicationBase; the ?. in the log below allows a null Jid.
            ApplicationBaseX.Instance().MyUsername = loginProfile.Username;
            applicationBase.MyJid = loginProfile.Jid;
            log.Debug("my username: " + loginProfile.Username);
            log.Debug("my jid: " + loginProfile.Jid?.Full);

            Utils.CreateWorkingFolders();

            // Runs before the databases are opened, and its deletions are repeated on every login.
            PurgeLegacyClientRelicts(applicationBase);

            // Initialize databases
            SettingsController.InitDatabase();
            ContactRepositoryController.InitDatabase();
            DatevCallhistoryController.InitDatabase();
            // All three databases are initialized first and are then version-checked, in the same
            // order.
            SettingsDatabaseManager.CheckDatabaseVersion();
            ContactRepositoryDatabaseManager.CheckDatabaseVersion();
            DatevCallhistoryDatabaseManager.CheckDatabaseVersion();

            // An empty global Context marks the very first run; DoStartupTasksAsync later stores
            // authInfo.Context there, so the flag is only set until a startup reaches that step.
            if (string.IsNullOrWhiteSpace(SettingsController.GetGlobal("Context")))
                applicationBase.IsTheVeryFirstRun = true;

            applicationBase.AudioDeviceService.MigrateLegacyAudioProfileSettings();
            applicationBase.RedirectionHelper.MigrateLegacyRedirectionProfileSettings();

            EventConnectorManager.InitialLoadEventConnectors(applicationBase);

            Splasher.SetStartupInfo(Localization.GetString("StartupInfo_Download_Settings"));
            await applicationBase.Settings.LoadUserSettingsAsync();

            // Falls back to "deu" when no language setting exists; the phonebook connectors use
            // the same fallback.
            EventConnectorManager.InitEventConnectors(applicationBase, applicationBase.Settings.GetStringValue(typeof(SettingLanguage)) ?? "deu");

            // The controller is created only when this check passes and stays null otherwise,
            // which is why Shutdown disposes it with ?.
            if (DatevHelper.IsDatevTelefonieInstalled())
                applicationBase.DatevController = new DatevController();

        }
        public static async Task DoStartupTasksAsync(ApplicationBaseX applicationBase, ApplicationBase applicationBaseUI, LoginProfile loginProfile, AuthInfo authInfo)
        {
            var usedSkin = applicationBase.Settings.GetStringValue(typeof(SettingSkin));
            if (usedSkin != SkinManager.GetCurrentSkin())
            {
                // A configured skin that differs from the current one is saved only if its file
                // exists under skins\ in the app folder, and the user is warned to restart.
                // Otherwise the setting is reset to the current skin.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "skins\\" + usedSkin))
                {
                    SkinManager.SaveSkin(applicationBase.Settings.GetStringValue(typeof(SettingSkin)));
                    applicationBaseUI.AppInformationManager.Add("SkinProvisioned", Localization.GetString("Settings_SkinProvisioned_RestartApp"), AppInformationManager.AppInformationType.Warning);
                }
                else
                {
                    applicationBase.Settings.SetValue(typeof(SettingSkin), SkinManager.GetCurrentSkin());
                }
            }

            // The logo load is not awaited, so startup continues while it runs; a null source
            // becomes an empty string.
            _ = Logo.LoadLogoAsync(applicationBase.Settings.GetStringValue(typeof(SettingLogoSource)) ?? string.Empty);

            // Releases any thread waiting on this handle before the voice message and later
            // downloads begin.
            applicationBase.WebserviceLoginWaitHandle.Set();

            Splasher.SetStartupInfo(Localization.GetString("StartupInfo_Download_Voicemessages"));
            await applicationBase.VoicemessageHandler.LoadVoicemessagesAsync(applicationBase.ApplicationShutdowncancellationToken);

            // The phone page, the Outlook add-in and the roster wait for this first load.
            await applicationBase.SpeeddialHandler.LoadSpeeddialsAsync(applicationBase.ApplicationShutdowncancellationToken);

            await Task.Delay(1000);

            Splasher.SetStartupInfo(Localization.GetString("StartupInfo_Download_Callhistory"));
            await applicationBase.CallHistory.LoadCallHistoryAsync(applicationBase.ApplicationShutdowncancellationToken);

            Splasher.SetStartupInfo(Localization.GetString("StartupInfo_Init_ContactRepository"));
            await ContactRepository.Instance().InitAsync();

            PhonebookConnectorManager.InitPhonebookConnectors(applicationBase, applicationBase.Settings.GetStringValue(typeof(SettingLanguage)) ?? "deu");

            Splasher.SetStartupInfo(Localization.GetString("StartupInfo_Load_Chats"));
            await applicationBase.XMPPInterface.InitStoreAsync(ApplicationBaseX.Instance().MyUsername, Constants.AppDataRoamingPath);

            CallCenter.DeleteAllForcedLogoutEntries();

            await applicationBase.HistorieHandler.LoadHistorieAsync();
            applicationBase.KontaktVerlaufHandler.InitAsync();

            Splasher.SetStartupInfo(string.Empty);

            applicationBaseUI.HotKeys.Init();

            // IsCallCenterAgent is set only here; DoCallCenterStartupActions and the queue logout
            // in Shutdown both read it.
            applicationBase.IsCallCenterAgent = await CallCenter.IsAgentAsync();

            ApplicationBaseX.Instance().MyServer = loginProfile.Server;
            ApplicationBaseX.Instance().MyContext = authInfo.Context;
            ApplicationBaseX.Instance().MyHumanReadableName = authInfo.DisplayName;
            ApplicationBaseX.Instance().MyXmppServer = authInfo.ImServer;
            ApplicationBaseX.Instance().MyXmppUsername = authInfo.ImUserName;

            // An unset feature mode falls back to 2, which is then cast to the enum.
            applicationBase.ConnectionManager.XmppLoginService.ImFeatureMode = (ChatHandler.ImFeatureMode)(applicationBase.Settings.GetIntValue(typeof(SettingImFeatureMode)) ?? 2);

            applicationBase.EVENTS.RaiseSettingsLoaded(new EventArgs());

            // Update global settings
            SettingsController.SetGlobal("Context", authInfo.Context);

            // Initialize Outlook Handler
            applicationBase.OutlookHandler.Init();

            // Load redirection Settings
            await LoadCurrentRedirectionSettingsAsync(applicationBase);

            // Initialize SIP interface
            applicationBase.SIPInterface.InitWithSettings();
            applicationBase.AudioDeviceService.ActivateDefaultAudioProfile();

            // Notify startup finished
            applicationBase.EVENTS.RaiseStartupFinished();
            EventConnectorManager.Instance().NotifyStartUpAsync(applicationBase);

            // Update UI
            applicationBaseUI.GlobalViewModel.OnPropertyChanged("");


            // CTI is forced only when the setting is true and RdpUtils reports a non-local
            // session; otherwise IsCtiForced is left unchanged.
            if (applicationBase.Settings.GetBoolValue(typeof(SettingForceCTI)) == true)
                if (!RdpUtils.IsRunningLocally())
                    applicationBase.IsCtiForced = true;

            // Both connections are started without awaiting, so the method returns before they
            // finish and the queue login below runs alongside them.
            _ = applicationBase.ConnectionManager.ConnectXmppAsync(authInfo.ImServer, authInfo.ImUserName, authInfo.ImPassword);
            _ = applicationBase.ConnectionManager.ConnectSipAsync(authInfo.SipServer, authInfo.SipUsername, authInfo.SipPassword);
            DoCallCenterStartupActions(applicationBase);
        }


        /// <summary>
        /// Counterpart of the queue logout in Shutdown. For agents whose start-login setting is
        /// true, it sets queue 0 to Active and does not wait for the result.
        /// </summary>
        private static void DoCallCenterStartupActions(ApplicationBaseX applicationBase)
        {
            if (applicationBase.IsCallCenterAgent)
            {
                if (applicationBase.Settings.GetBoolValue(typeof(SettingCallCenterLoginQueuesOnStart)) == true)
                {
                    log.Debug("Logon all queues because of app start");
                    _ = CallCenter.SetQueueStatusAsync(0, CallCenterAgentStatusType.Active, applicationBase.ApplicationShutdowncancellationToken);
                }
            }
        }

        private static async Task LoadCurrentRedirectionSettingsAsync(ApplicationBaseX applicationBase)
        {
            // If GetRedirectSettingsAsync returns a null task, ?? substitutes a completed null
            // result, so the await yields either a profile or null.
            var profile = await (RESTWebservice.Instance().GetRedirectSettingsAsync(applicationBase.ApplicationShutdowncancellationToken, false) ?? Task.FromResult<RedirectionProfile?>(null));

            if (profile != null)
            {
                applicationBase.CurrentRedirectionSettings = profile;
                // The server profile is matched against the local profiles before it is disposed.
                RedirectionProfile.ActivateMatchingRedirectionProfile(profile);
                profile.Dispose();
            }


            // Perform automatic redirection change (as defined in settings GUI)
            var redirectionAppStartProfileId = applicationBase.RedirectionHelper.GetRedirectionProfileActionIdFromSetting(RedirectionHelper.RedirectionActionType.ApplicationStart);
            // Zero means no start action is configured; otherwise the start profile is activated
            // after the server profile has been matched.
            if (redirectionAppStartProfileId != 0)
                applicationBase.RedirectionHelper.ActivateRedirectionProfile(redirectionAppStartProfileId, false, true);
        }

        private static void PurgeLegacyClientRelicts(ApplicationBaseX applicationBase)
        {
            // Delete login profiles created by older version of our client (every time because of several instances)
            RegistryUtils.DeleteSubKey(@"Software\Quarolin\TeamSIP 2go\", "LoginProfiles");

            // If current login profile still exists in registry, try to delete it (every time because of several instances)
            RegistryUtils.DeleteRegistryValue(@"Software\Quarolin\TeamSIP 2go\", "currentLoginProfile");


            // The parent key is removed only when the white-label short name differs from the
            // fixed name checked here and the LoginProfiles path under NET has no subkeys. A
            // missing key yields null, which counts as zero.
            if (applicationBase.CONFIG.WhitelabelCompanyNameShort != "QuaroLin")
            {
                // Delete old key if all registry keys are removed
                if ((RegistryUtils.GetKeyList(@"Software\Quarolin\TeamSIP 2go\NET\LoginProfiles")?.Length ?? 0) == 0)
                    RegistryUtils.DeleteSubKey(@"Software", "Quarolin");
            }
        }
    }
}
