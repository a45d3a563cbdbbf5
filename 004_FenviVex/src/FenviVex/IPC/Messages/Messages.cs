using System;
using Newtonsoft.Json;

namespace FenviVex.IPC.Messages
{
    // The add-in's side of the client's Outlook messages: same ids and JSON names as the client's.

    /// <summary>Client to add-in: the phone state of a speed dial number.</summary>
    public class PhoneState
    {
        public static string ID = "PhoneState";
        public string Number { get; set; }
        public int State { get; set; }
    }

    /// <summary>Client to add-in: a call comes in.</summary>
    public class IncomingCall
    {
        public static string ID = "IncomingCall";
        public string CallerName { get; set; }
        public string CallerNumber { get; set; }
        public int Direction { get; set; }
        [JsonProperty("CallID")]
        public int CallId { get; set; }
    }

    /// <summary>Both ways: a call is cleared (client to add-in) or is to be hung up (add-in to client).</summary>
    public class ClearCall
    {
        public static string ID = "ClearCall";
        public int CallId { get; set; }
    }

    /// <summary>Client to add-in: the state of a call.</summary>
    public class CallState
    {
        public static string ID = "CallState";
        public int CallID { get; set; }
        public string CallerId { get; set; }
        public CallState.States State { get; set; }

        /// <summary>The numeric values go across the channel.</summary>
        public enum States
        {
            Ringing = 1,
            Incoming = 2,
            Talking = 3,
            Busy = 4,
            Free = 5,
            WrongNumber = 6,
            Hold = 7
        }
    }

    /// <summary>Both ways: the presence state with its text.</summary>
    public class PresenceState
    {
        public static string ID = "PresenceState";
        public string Message { get; set; }
        public int State { get; set; }
    }

    /// <summary>Add-in to client: dial Number.</summary>
    public class InviteCall
    {
        public static String ID = "InviteCall";
        public String Number { get; set; }
    }

    /// <summary>Add-in to client: open a chat with Address.</summary>
    public class OpenChat
    {
        public static string ID = "OpenChat";
        public string Address { get; set; }
    }

    /// <summary>Add-in to client: send the speed dials.</summary>
    public class RequestSpeeddials
    {
        public static string ID = "RequestSpeeddials";
    }

    /// <summary>Add-in to client: send the current presence.</summary>
    public class RequestPresenceStatus
    {
        public static string ID = "RequestPresenceStatus";
    }

    /// <summary>Client to add-in: the speed dials, as a JSON array of Speeddial.</summary>
    public class Speeddials
    {
        public static string ID = "Speeddials";
    }

    /// <summary>Client to add-in: the user is registered.</summary>
    public class UserRegistered
    {
        public static string ID = "UserRegistered";
    }

    /// <summary>Client to add-in: the user is unregistered.</summary>
    public class UserUnregistered
    {
        public static string ID = "UserUnregistered";
    }

    /// <summary>Presence state values, as the client's contact presence (Offline follows them).</summary>
    public class OnIMPresenceReceivedMessage
    {
        public enum State
        {
            Unknown = 0,
            Available = 1,
            Away = 2,
            DnD = 3,
            Offline = 4
        }
    }
}
