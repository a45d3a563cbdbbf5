/*
 * Builds a callback request from configured templates and delivers it either as an e-mail draft or
 * as a prefilled chat. The body and subject templates come from settings, and their placeholders
 * are filled from the caller data. The action setting chooses the channel, but e-mail is forced
 * whenever the messaging feature mode is below Full.
 */
using System;
using System.Windows;
using WinClient.Model;
using WinClient.Tools;
using WinClient.View;
using WinClient.UIServices.Telephony.Interfaces;
using WinClient.Tools.Network;
using WinClient.UIServices.Telephony;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Messaging;
using WinClient.ViewModel;
using QUAROZO.Domain.Services.Logging;
using System.Reflection;
using QUAROZO.Domain.Utilities;
using QUAROZO.Utilities;

namespace WinClient.Model
{
    public class CallbackMessage
    {
        public static async Task SendCallbackMessageAsync(ApplicationBaseX applicationBase, ApplicationBase applicationBaseUI, string name, string number, string timestamp, string company, string city, string email)
        {
            // A missing template becomes an empty string. Each placeholder is replaced by its
            // argument, e.g. "Call %CALLER_NAME% on %CALLER_NUMBER%" with name "Front Desk" and
            // number "100" gives "Call Front Desk on 100"; a null argument deletes the
            // placeholder, as string.Replace does with a null replacement.
            var callbackBody = applicationBase.Settings.GetStringValue(typeof(QUAROZO.Domain.Services.Settings.SettingCallbackEmailText)) ?? string.Empty;
            callbackBody = callbackBody.Replace("%CALLER_NAME%", name);
            callbackBody = callbackBody.Replace("%CALLER_NUMBER%", number);
            callbackBody = callbackBody.Replace("%TIMESTAMP%", timestamp);
            callbackBody = callbackBody.Replace("%COMPANY%", company);
            callbackBody = callbackBody.Replace("%CITY%", city);
            callbackBody = callbackBody.Replace("%EMAIL%", email);

            // The subject goes through the same replacements but is used only on the e-mail path.
            var callbackSubject = applicationBase.Settings.GetStringValue(typeof(QUAROZO.Domain.Services.Settings.SettingCallbackEmailSubject)) ?? string.Empty;
            callbackSubject = callbackSubject.Replace("%CALLER_NAME%", name);
            callbackSubject = callbackSubject.Replace("%CALLER_NUMBER%", number);
            callbackSubject = callbackSubject.Replace("%TIMESTAMP%", timestamp);
            callbackSubject = callbackSubject.Replace("%COMPANY%", company);
            callbackSubject = callbackSubject.Replace("%CITY%", city);
            callbackSubject = callbackSubject.Replace("%EMAIL%", email);

            // E-mail wins when the action is "email" or when ImFeatureMode is below Full, even if
            // the action says "im"; the string comparison is exact and case-sensitive.
            if ((applicationBase.Settings.GetStringValue(typeof(QUAROZO.Domain.Services.Settings.SettingCallbackAction)) ?? string.Empty) == "email" || applicationBase.ConnectionManager.XmppLoginService.ImFeatureMode < QUAROZO.Domain.Services.Messaging.ChatHandler.ImFeatureMode.Full)
            {
                // The recipient comes from settings; an unset address is passed on as an empty
                // string.
                MailUtilities.Mailto((applicationBase.Settings.GetStringValue(typeof(QUAROZO.Domain.Services.Settings.SettingCallbackEmailAddress)) ?? string.Empty), callbackSubject, callbackBody);
            }
            else if ((applicationBase.Settings.GetStringValue(typeof(QUAROZO.Domain.Services.Settings.SettingCallbackAction)) ?? string.Empty) == "im")
            {
                string address = applicationBase.Settings.GetStringValue(typeof(QUAROZO.Domain.Services.Settings.SettingCallbackChatAddress)) ?? string.Empty;
                // On the chat path, an empty, whitespace-only or invalid address makes the method
                // end without sending and without logging.
                if (!string.IsNullOrWhiteSpace(address))
                {
                    Jid jid = Utils.CreateJid(address);
                    if (jid.IsValid())
                    {                           
                        // The body, not the subject, prefills the chat page; a null task from
                        // CreateAsync becomes a null page for Switch.
                        Switcher.Switch(await (ChatPage.CreateAsync(applicationBaseUI, jid, callbackBody) ?? Task.FromResult<ChatPage>(null)));
                    }
                }
            }
            else
            {
                // Reached when the action setting is neither "email" nor "im" and full messaging
                // is available.
                log.Warn("Callback message not sent because of missing selection how it should be sent (e-mail or chat)");
            }
        }

        static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
