/*
 * Bridges the add-in and a separate local process over loopback TCP. A SocketServer receives
 * "id:json<EOF>" messages, and DataReceivedCallback routes each one by id to a TfAutomationClient
 * method. ClientPlug is the sending side, which the automation client uses for its requests. Each
 * side finds its port through a registry value under its own name: the server writes that value
 * and the client reads it.
 */
using System;
using Newtonsoft.Json;
using WinClient.Service.IPC;
using FenviVex;
using FenviVex.IPC.Messages;

namespace FenviVex
{
    public class ClientHandler : IDisposable
    {
        private SocketServer _clientSink;
        private TfAutomationClient _manager;

        public SocketClient ClientPlug { get; set; }

        public ClientHandler(TfAutomationClient manager)
        {
            TfUtils.Log("Creating ClientHandler");
			_manager = manager;
            _clientSink = new SocketServer("outlookAddinPort");
            ClientPlug = new SocketClient("outlookClientPort");
            // Start returns at once and listening continues on a background worker, so messages
            // can reach the callback soon after this line; that is why _manager is assigned before
            // it.
            _clientSink.Start(DataReceivedCallback);
        }

        public void Dispose()
        {
            if (_clientSink != null)
            {
                _clientSink.Stop();
            }
        }

        /// <summary>
        /// Runs from the server's receive completion, not on the thread that built the handler. Ids
        /// that match no branch are ignored, and the two registration messages carry no payload to
        /// parse.
        /// </summary>
        private void DataReceivedCallback(String id, String data)
        {
            if (id == PhoneState.ID)
            {
                var state = JsonConvert.DeserializeObject<PhoneState>(data);
                _manager.OnPhoneStateChange(state.Number, state.State);
            }
            else if (id == IncomingCall.ID)
            {
                var incomingCall = JsonConvert.DeserializeObject<IncomingCall>(data);
                _manager.OnIncomingCall(incomingCall.CallId, incomingCall.CallerName, incomingCall.CallerNumber);
            }
            else if (id == ClearCall.ID)
            {
                var clearCall = JsonConvert.DeserializeObject<ClearCall>(data);
                _manager.OnClearedCall(clearCall.CallId);
            }
            else if (id == UserRegistered.ID)
            {
                _manager.OnUserRegistered();
            }
            else if (id == UserUnregistered.ID)
            {
                _manager.OnUserUnregistered();
            }
            else if (id == Speeddials.ID)
            {
                var speeddials = JsonConvert.DeserializeObject<System.Collections.Generic.List<FenviVex.Speeddial>>(data);
                _manager.SetSpeeddials(speeddials);
            }
            else if (id == PresenceState.ID)
            {
                var status = JsonConvert.DeserializeObject<PresenceState>(data);
                _manager.SetPresenceStatus(status.State, status.Message);
            }
            else if (id == CallState.ID)
            {
                var state = JsonConvert.DeserializeObject<CallState>(data);
                _manager.OnCallStateChange(state.CallID, state.CallerId, state.State);
            }
        }
    }
}
