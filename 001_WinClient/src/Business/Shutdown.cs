/*
 * Runs the application's exit steps in a fixed order. It disposes the contact repository and runs
 * the status handler's close actions. If a redirection profile is configured for application stop,
 * it activates it and uploads it. It then disposes the optional controller, logs a call-center
 * agent out of all queues if a setting asks for it, and notifies and exits the event and phonebook
 * connectors. Finally it raises the shutdown event, marks the app as closing, switches off the
 * busy light and removes the stored current login profile unless automatic login keeps it.
 */
using QUAROZO.Domain.Models.CallCenter;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.CallCenter;
using QUAROZO.Domain.Services.Contacts;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Domain.Services.Plugins;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;
using QUAROZO.Utilities;
using System;
using System.Threading.Tasks;
using WinClient.Model;

namespace WinClient.Business
{
    // ReSharper disable once InconsistentNaming
    internal static class Shutdown
    {
        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()!.DeclaringType!);

        public static async Task DoShutdownTasksAsync(ApplicationBase applicationBaseUI, ApplicationBaseX applicationBase)
        {
            log.Debug("Doing shutdown tasks");

            ContactRepository.Instance().Dispose();
            await PEPStatusHandler.Instance().AppCloseActionsAsync();


            // Perform automatic redirection change (as defined in settings GUI)
            var redirectionAppCloseProfileId = applicationBase.RedirectionHelper.GetRedirectionProfileActionIdFromSetting(RedirectionHelper.RedirectionActionType.ApplicationStop);
            // Zero means no profile is configured for the stop action, and then no redirection is
            // changed.
            if (redirectionAppCloseProfileId != 0)
            {
                var redirectionProfileId = applicationBase.RedirectionHelper.ActivateRedirectionProfile(redirectionAppCloseProfileId, false, false);
                // A return of -1 means activation failed, and only then is the error logged; on
                // success the resulting profile is fetched and sent to the server with the
                // shutdown cancellation token.
                if (redirectionProfileId != -1)
                {
                    log.Debug("Set redirection because of app close");

                    var profile = applicationBase.RedirectionHelper.GetRedirectionProfile(redirectionProfileId);
                    await RESTWebservice.Instance().SaveAndActivateRedirectSettingsAsync(profile, applicationBase.ApplicationShutdowncancellationToken);
                }
                else
                {
                    log.Error("Unable activating redirectin on shutdown (ID=" + Convert.ToString(redirectionAppCloseProfileId) + ")");
                }
            }


            applicationBase.DatevController?.Dispose();

            // Logout all queues
            if (applicationBase.IsCallCenterAgent)
            {
                // Comparing with true treats a missing (null) setting as false, so queues are
                // logged out only when the setting is explicitly on.
                if (applicationBase.Settings.GetBoolValue(typeof(SettingCallCenterLogoutQueuesOnQuit)) == true)
                {
                    log.Debug("Logout all queues because of app close");
                    // Following the comment above, queue id 0 with Offline is the call used here
                    // to log out of all queues.
                    await CallCenter.SetQueueStatusAsync(0, CallCenterAgentStatusType.Offline, applicationBase.ApplicationShutdowncancellationToken);
                }
            }

            await EventConnectorManager.Instance().NotifyShutDownAsync(applicationBase);
            EventConnectorManager.ExitEventConnectors(applicationBase);
            PhonebookConnectorManager.ExitPhonebookConnectors(applicationBase);

            // The shutdown event is raised before AppClosing is set, so handlers still read
            // AppClosing as false.
            applicationBase.EVENTS.RaiseApplicationShutdown(new EventArgs());
            applicationBase.AppClosing = true;

            applicationBase.BusyLightController?.SetOff();

            // delete current login profile setting
            DeleteCurrentLoginProfileSetting(applicationBase, false);
        }

        public static void DeleteCurrentLoginProfileSetting(ApplicationBaseX applicationBase, bool forceDelete)
        {
            // The value is deleted when forced or when automatic login is off; a null setting
            // falls back to the default stored under "automaticlogin". For example, with automatic
            // login on and forceDelete false, the registry value is kept for the next start.
            if (forceDelete || !(applicationBase.Settings.GetBoolValue(typeof(SettingAutomaticLogin)) ?? (bool)Settings.GetDefaultValue("automaticlogin")))
                RegistryUtils.DeleteRegistryValue(Constants.RegistryPathClient, "currentLoginProfile");
        }
    }
}
