/*
 * Bridges messages from the Outlook side into application actions and sends replies back. Init
 * registers DataReceivedCallback with OutlookSink. The callback matches each message id against
 * the OutlookMessages ids, deserializes the JSON payload for messages that carry data, and then
 * sets presence, starts or ends a call, or opens a chat. Requests for speed dials and the current
 * presence start a background reply sent through OutlookPlug. Ids that match nothing are ignored.
 */
using QUAROZO.Domain.Models.Messaging;
using QUAROZO.Domain.Models.Others;
using static QUAROZO.Domain.Models.Others.AppEvents;
using QUAROZO.Domain.Services.IPC;
using static QUAROZO.Domain.Services.IPC.SocketClient;
using static QUAROZO.Domain.Services.IPC.SocketServer;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Messaging;
using QUAROZO.Domain.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OutlookMessages = QUAROZO.Domain.Models.IPC.OutlookMessages;

namespace QUAROZO.Domain.Services.Outlook
{
    public class OutlookHandler: IDisposable
    {
        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private ApplicationBaseX _applicationBase;
        public OutlookHandler()
        {
            _applicationBase = ApplicationBaseX.Instance();
        }

        /// <summary>
        /// Must be called before any message is handled, because the constructor does not subscribe
        /// to the sink.
        /// </summary>
        public void Init()
        {
            _applicationBase.OutlookSink.Start(DataReceivedCallback);
        }

        public void Dispose()
        {
        }

        private void DataReceivedCallback(string id, string data)
        {
            // The id is compared against each known message id in turn; the first match handles
            // the message.
            if (id == OutlookMessages.RequestSpeeddials.ID)
            {
                // Not awaited, so the callback returns at once and the reply is sent later from
                // the thread pool.
                RequestSpeeddialsAsync();
            }
            else if (id == OutlookMessages.RequestPresenceStatus.ID)
            {
                RequestPresenceStatusAsync();
            }
            else if (id == OutlookMessages.PresenceState.ID)
            {
                OutlookMessages.PresenceState presenceState
                    = Newtonsoft.Json.JsonConvert.DeserializeObject<OutlookMessages.PresenceState>(data);

                // Presence chosen in Outlook is recorded as a manual change with a zero
                // valid-until timestamp.
                PEPStatusHandler.Instance()
                                .SetPEPStateAsync(presenceState.State,
                                                  presenceState.Message,
                                                  PresenceStateSourceType.Manually,
                                                  0);
            }
            else if (id == OutlookMessages.InviteCall.ID)
            {
                OutlookMessages.InviteCall invite
                    = Newtonsoft.Json.JsonConvert.DeserializeObject<OutlookMessages.InviteCall>(data);
                // Only the number comes from the payload; the other call arguments are an empty
                // string and null.
                _applicationBase.EVENTS.RaiseMakeCall(new MakeCallEventArgs(invite.Number,  string.Empty, null));
            }
            else if (id == OutlookMessages.ClearCall.ID)
            {
                OutlookMessages.ClearCall clear
                    = Newtonsoft.Json.JsonConvert.DeserializeObject<OutlookMessages.ClearCall>(data);
                // Ends the call whose id the Outlook side sent.
                _applicationBase.Telephony.PhoneOff(clear.CallId);
            }
            else if (id == OutlookMessages.OpenChat.ID)
            {
                OutlookMessages.OpenChat openChat
                    = Newtonsoft.Json.JsonConvert.DeserializeObject<OutlookMessages.OpenChat>(data);
                // The address is turned into a JID by Utils.CreateJid before the chat is opened.
                _applicationBase.EVENTS.RaiseOpenChat(new OpenChatEventArgs(Utils.CreateJid(openChat.Address), ""));
            }
        }

        private async Task RequestSpeeddialsAsync()
        {
            await Task.Run(async () =>
            {
                // A null result sends nothing, while an empty list sends an empty JSON array.
                List<Kurzwahl> speeddials = await _applicationBase.SpeeddialHandler.GetSpeeddialsAsync(false, false);
                if (speeddials != null)
                {
                    List<Speeddial> outlookSpeeddials = new List<Speeddial>();
                    foreach (Kurzwahl speeddial in speeddials)
                    {
                        // Copies each Kurzwahl into the Speeddial shape sent to Outlook, with
                        // Bezeichnung becoming Label.
                        outlookSpeeddials.Add(new Speeddial()
                        {
                            Number   = speeddial.Number,
                            Label    = speeddial.Bezeichnung,
                            Jid      = speeddial.Jid,
                            Dialnow  = speeddial.Dialnow,
                            Intern   = speeddial.Intern
                        });
                    }

                    _applicationBase.OutlookPlug.SendMessage(OutlookMessages.Speeddials.ID, Newtonsoft.Json.JsonConvert.SerializeObject(outlookSpeeddials));
                }
            });
        }

        private async Task RequestPresenceStatusAsync()
        {
            await Task.Run(() =>
            {
                // Reads the current status and message when the task runs and replies under the
                // same PresenceState id that Outlook uses to set presence.
                _applicationBase.OutlookPlug.SendMessage(OutlookMessages.PresenceState.ID,
                                                            Newtonsoft.Json.JsonConvert.SerializeObject(
                                                                new OutlookMessages.PresenceState(){
                                                                                                        Message = PEPStatusHandler.Instance().CurrentPEPStatusMessage,
                                                                                                        State =   PEPStatusHandler.Instance().CurrentPEPStatus
                                                                                                    }));
            });
        }
    }
}
