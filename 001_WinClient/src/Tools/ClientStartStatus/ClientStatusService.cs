/*
 * Decides, from a ClientStatus, whether start-up continues, shuts down or hands over to an update.
 * A status without a user message passes silently. Otherwise the message is shown in a modal
 * MessageView owned by the given window; a locked client shuts down unless the update check finds
 * nothing or an update is found and accepted, while an unlocked client always continues after the
 * message. The caller acts on the returned ClientStatusEvaluationResult.
 */
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Rest;
using WinClient.Model;
using WinClient.View;
using WinClient.View.Dialogs;
using System.Windows;
using QUAROZO.Language;

namespace WinClient.Tools.ClientStartStatus
{
    public class ClientStatusService
    {

        public static async Task<ClientStatusEvaluationResult> EvaluateStatusAsync(ApplicationBaseX applicationBase, ApplicationBase applicationBaseUI, Window messageViewOwner, ClientStatus status)
        {
            if (status == null || string.IsNullOrWhiteSpace(status.UserMessage))
            {
                return ClientStatusEvaluationResult.Continue;
            }
                        
            // Closed here because every path below shows a modal dialog.
            Splasher.CloseSplash();

            if (status.ClientLocked)
            {

                if (status.UpdateSuggested)
                {
                    // When RESTVersion.ApiVersion is below 220, no update check is made: the user
                    // only sees the message and the client shuts down.
                    if (applicationBase.RESTVersion.ApiVersion < 220)
                    {
                        // Locked paths show an empty page behind the blocking dialog.
                        Switcher.Switch(new EmptyPage());
                        new MessageView(Localization.GetString("Status_Message_UpdateNeeded"), status.UserMessage, false, "", false) { Owner = messageViewOwner, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
                        return ClientStatusEvaluationResult.Shutdown;
                    }
                    var update = await applicationBaseUI.AutoUpdate.CheckingForUpdatesAsync();
                    if (update != null)
                    {
                        Switcher.Switch(new EmptyPage());
                        // Only this dialog passes true as its third argument, and only here is the
                        // result used: true starts the download and returns ForceUpdate, while
                        // false or null returns Shutdown.
                        var res = new MessageView(Localization.GetString("Status_Message_UpdateNeeded"), status.UserMessage, true, "", false) { Owner = messageViewOwner, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
                        if (res == true)
                        {
                            // The download call is not awaited; it receives the application
                            // shutdown token, and ForceUpdate is returned straight away.
                            applicationBaseUI.AutoUpdate.DownloadUpdateAsync(update.DownloadPath, applicationBase.ApplicationShutdowncancellationToken);                            
                            return ClientStatusEvaluationResult.ForceUpdate;
                        }
                        else
                        {
                            return ClientStatusEvaluationResult.Shutdown;
                        }
                    }
                    else
                    {
                        // The update check found nothing, so the locked client continues.
                        return ClientStatusEvaluationResult.Continue;
                    }
                }
                else
                {
                    Switcher.Switch(new EmptyPage());
                    new MessageView(Localization.GetString("Status_Message_UnableToContinueApp"), status.UserMessage, false, "", false) { Owner = messageViewOwner, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
                    return ClientStatusEvaluationResult.Shutdown;
                }
                      
            }
            else
            {
                // Unlocked: the title depends on UpdateSuggested, but the dialog result is ignored
                // and start-up always continues.
                if (status.UpdateSuggested)
                {
                    var res = new MessageView(Localization.GetString("Status_Message_UpdateSuggested"), status.UserMessage, false, "", false) { Owner = messageViewOwner, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();                    
                    return ClientStatusEvaluationResult.Continue;
                }
                else
                {                    
                    new MessageView("", status.UserMessage, false, "", false) { Owner = messageViewOwner, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
                    return ClientStatusEvaluationResult.Continue;
                }
            }            
        }

        public enum ClientStatusEvaluationResult { 
            Shutdown,
            Continue,
            ForceUpdate 
        }   
    }
}
