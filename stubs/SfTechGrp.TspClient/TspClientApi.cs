// Stand-in for SfTechGrp.TspClient (the client side of the TAPI telephony service provider, which hands the
// softphone's calls to the Windows telephony service): only the members the client overrides and calls. The
// Windows telephony service is not rebuilt: this stand-in accepts what the client reports, and no TAPI
// application sends requests to it.
namespace SfTechGrp.TspClient.Model
{
    public enum ClientCallState
    {
        None,
        Offered,
        Proceeding,
        Ringing,
        Connected,
        OnHold
    }

    public enum CallReason
    {
        None
    }

    public enum CallForwardType
    {
        None
    }

    public class ClientCall
    {
        public string ClientCallId { get; set; }
        public ClientCallState ClientCallState { get; set; }
        public bool IsCaller { get; set; }
        public string OwnNumber { get; set; }
        public string OwnName { get; set; }
        public string PeerNumber { get; set; }
        public string PeerName { get; set; }
        public string ForwarderNumber { get; set; }
        public string ForwarderName { get; set; }
        public CallReason CallReason { get; set; }
        public CallForwardType ForwardType { get; set; }
    }
}

namespace SfTechGrp.TspClient
{
    using SfTechGrp.TspClient.Model;

    public abstract class TspClientApi
    {
        protected TspClientApi(string appId, string appName) { }

        public void SetLogLevel(int level) { }
        public Task RegisterAsync() => Task.CompletedTask;
        public void UnRegister() { }
        public void SetConnectionState(bool canDial, bool isConnected) { }
        public void SetCallState(ClientCall call) { }
        public void RemoveCall(string clientCallId) { }

        protected abstract void OnPlaceCall(string phoneNumber, string requestedClientCallId);
        protected abstract void OnAcceptCall(string clientCallId);
        protected abstract void OnHoldCall(string clientCallId);
        protected abstract void OnResumeCall(string clientCallId);
        protected abstract void OnTransferCall(string clientCallId, string clientCallIdOnHold);
        protected abstract void OnForwardCall(string clientCallId, string phoneNumber);
        protected abstract void OnAttendedTransferCall(string clientCallId, string phoneNumber);
        protected abstract void OnPlayDtmf(string clientCallId, string digits);
        protected abstract void OnHangupCall(string clientCallId);
    }
}
