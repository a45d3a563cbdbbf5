/*
 * Links ribbon actions with socket messages in both directions. Outgoing methods fill a message
 * object, serialize it with Newtonsoft.Json and send it through the add-in's
 * ClientHandler.ClientPlug. The event methods that ClientHandler dispatches to keep speed dials in
 * _speedDials and end by refreshing the ribbon. _ribbon stays null until SetRibbon is called, and
 * every ribbon update is skipped while it is null, so earlier events only change _speedDials.
 */
using System;
using System.Collections.Generic;
using Outlook = Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using WinClient.Service.IPC;
using FenviVex;
using FenviVex.IPC.Messages;
using System.Diagnostics;
using System.Reflection;

namespace FenviVex
{
    public class TfAutomationClient
    {
        private TfRibbon _ribbon;

        /// <summary>
        /// Keyed 1..n in the order of the last received list; rebuilt as a whole by SetSpeeddials
        /// and emptied on unregistration.
        /// </summary>
        public Dictionary<int, TfSpeedDial> _speedDials = new Dictionary<int, TfSpeedDial>();

        public TfAutomationClient()
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
        }
        
        public void SetRibbon(TfRibbon ribbon)
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            _ribbon = ribbon;
        }
        
        /// <summary>
        /// Sends an InviteCall with the number as given. Any exception thrown while building or
        /// sending is logged and swallowed, so callers get no failure signal.
        /// </summary>
        public void DialNumber(string number)
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("DialNumber: " + number);
            try
            {
                var inviteCall = new InviteCall();
                inviteCall.Number = number;
                Globals.TfAddIn.ClientHandler.ClientPlug.SendMessage(InviteCall.ID, JsonConvert.SerializeObject(inviteCall));
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception requesting IM status" + ex.Message);
            }

        }

        /// <summary>
        /// Asks the other process to clear the call with this id, using the same fire-and-forget
        /// pattern as DialNumber.
        /// </summary>
        public void Hangup(int callid)
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("Hangup");
            try
            {
                var clearCall = new ClearCall();
                clearCall.CallId = callid;
                Globals.TfAddIn.ClientHandler.ClientPlug.SendMessage(ClearCall.ID, JsonConvert.SerializeObject(clearCall));
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception requesting IM status" + ex.Message);
            }
        }

        public void AnswerCall()
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("AnswerCall");
        }

        public void Hold(int line)
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("Hold");
        }

        public void Activate(int line)
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("Activate");
        }


        /// <summary>
        /// Sends the state number with an empty message text; the ribbon is not updated here.
        /// </summary>
        public void SetPresence(int state)
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("SetPresence");
            try
            {
                var presence = new PresenceState();
                presence.State = state;
                presence.Message = "";
                Globals.TfAddIn.ClientHandler.ClientPlug.SendMessage(PresenceState.ID, JsonConvert.SerializeObject(presence));
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception setting presence" + ex.Message);
            }
        }

        /// <summary>
        /// Every '@' in the address becomes '?', so "a@b" is sent as "a?b". A null address throws
        /// inside the try and is only logged.
        /// </summary>
        public void OpenChatWindow(string address, string name)
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("OpenChatWindow");
            try
            {
                var openChat = new OpenChat();
                openChat.Address = address.Replace('@', '?');
                Globals.TfAddIn.ClientHandler.ClientPlug.SendMessage(OpenChat.ID, JsonConvert.SerializeObject(openChat));
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception setting presence" + ex.Message);
            }
        }

        /// <summary>
        /// Does not refresh the ribbon; OnUserUnregistered calls UpdateSpeedDials after clearing.
        /// </summary>
        public void ClearSpeedDials()
        {
            _speedDials.Clear();
        }

        /// <summary>
        /// Only sends the request. The list arrives later as a Speeddials message, which
        /// ClientHandler passes to SetSpeeddials.
        /// </summary>
        public void RequestAllSpeeddials()
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("RequestAllSpeeddials");
            try
            {
                Globals.TfAddIn.ClientHandler.ClientPlug.SendMessage(RequestSpeeddials.ID, JsonConvert.SerializeObject(new RequestSpeeddials()));
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception requesting speeddials" + ex.Message);
            }
        }

        public void RequestCurrentIMStatus()
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("RequestCurrentIMStatus");
            try
            {
                Globals.TfAddIn.ClientHandler.ClientPlug.SendMessage(RequestPresenceStatus.ID, JsonConvert.SerializeObject(new RequestPresenceStatus()));
            }
            catch (Exception ex)
            {
                TfUtils.Log("Exception requesting IM status" + ex.Message);
            }
        }

        /// <summary>
        /// The callerId parameter receives the CallerName field from ClientHandler; the ribbon
        /// marks the call as incoming and shows both name and number.
        /// </summary>
        public void OnIncomingCall(int callId, string callerId, string callerNumber)
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("OnIncomingCall");
            if (_ribbon != null)
            {
                _ribbon.SetCurrentCallStatus(callId, callerId, CallState.States.Incoming);
                _ribbon.ShowInfo(callerId, callerNumber);
            }
        }


        /// <summary>
        /// Resets the ribbon's call display for this id to Free with an empty caller, and removes
        /// the info shown by OnIncomingCall.
        /// </summary>
        public void OnClearedCall(int callId)
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("OnClearedCall");
            if (_ribbon != null)
            {
                _ribbon.SetCurrentCallStatus(callId, "", CallState.States.Free);
                _ribbon.ClearInfo();
            }            
        }

        public void OnCallStateChange(int callId, string callerId, CallState.States state)
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("OnCallStateChange");
            if (_ribbon != null)
            {
                _ribbon.SetCurrentCallStatus(callId, callerId, state);
            }
        }

        /// <summary>
        /// Registration triggers a speed-dial request and then a presence request, each sent as its
        /// own connection and message.
        /// </summary>
        public void OnUserRegistered()
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("OnUserRegistered");
            RequestAllSpeeddials();
            RequestCurrentIMStatus();
        }
        public void OnSpeedDialEdited()
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("OnSpeedDialEdited");
            RequestAllSpeeddials();
        }

        /// <summary>
        /// Sets the state on every speed dial whose number matches exactly, so duplicate numbers
        /// all change and unknown numbers change nothing. The ribbon is redrawn in either case.
        /// </summary>
        public void OnPhoneStateChange(string number, int status)
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            foreach (var d in _speedDials.Values)
            {
                if (d._Number == number)
                {
                    d._currentState = status;
                }
            }
            if (_ribbon != null)
            {
                _ribbon.UpdateSpeedDials();
            }
        }

        /// <summary>
        /// Order matters here: the dictionary is cleared before UpdateSpeedDials, so the ribbon
        /// redraws an empty list. Presence is reset to 0 with empty text.
        /// </summary>
        public void OnUserUnregistered()
        {
            Trace.WriteLine(MethodBase.GetCurrentMethod().Name);
            TfUtils.Log("OnUserUnregistered");
            if (_ribbon != null)
            {
                _ribbon.SetCurrentPresenceStatus(0, string.Empty);
                _ribbon.SetStatusText(Properties.Resources.IDS_NICHT_BEREIT);
            }
            ClearSpeedDials();
            if (_ribbon != null)
            {
                _ribbon.UpdateSpeedDials();
            }
        }

        /// <summary>
        /// Replaces the whole set, with keys restarting at 1. Three entries become keys 1, 2 and 3
        /// in list order, each with state 0 until an OnPhoneStateChange arrives.
        /// </summary>
        public void SetSpeeddials(List<Speeddial> speeddials)
        {
            _speedDials.Clear();
            var key = 1;
            foreach (var entry in speeddials)
            {
                _speedDials.Add(key++, new TfSpeedDial()
                {
                    _Number = entry.Number,
                    _label = entry.Label,
                    _jid = entry.Jid,
                    _intern = entry.Intern,
                    _currentState = 0
                });
            }
            // A received list switches the status text to ready before the redraw.
            if (_ribbon != null)
            {
                _ribbon.SetStatusText(Properties.Resources.IDS_BEREIT);
                _ribbon.UpdateSpeedDials();
            }
        }

        /// <summary>
        /// Applies the reported presence, marks the status ready and redraws the speed dials;
        /// nothing happens while no ribbon is set.
        /// </summary>
        public void SetPresenceStatus(int status, string message)
        {
            if (_ribbon != null)
            {
                if (_ribbon != null)
                    _ribbon.SetCurrentPresenceStatus(status, message);
                _ribbon.SetStatusText(Properties.Resources.IDS_BEREIT);
                _ribbon.UpdateSpeedDials();
            }
        }
    }
}
