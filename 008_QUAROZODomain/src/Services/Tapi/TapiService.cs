/*
 * Bridges a TAPI service-provider client and the app's telephony layer in both directions.
 * Commands from the TAPI side arrive through the overridden On… handlers (place, accept, hold,
 * resume, transfer, forward, DTMF and hang up); their client call ids are mapped to the app's
 * integer call ids and the commands go to Telephony. In the other direction, SetCall turns an app
 * call into a ClientCall with a mapped state and a formatted peer number and pushes it, and
 * HangupCall removes it. _callIdMapping links the two id spaces and is filled when a TAPI-placed
 * call gets an app id. SIP connect and disconnect events register or unregister the client and
 * update its connection state.
 */
using PhoneNumbers;
using SfTechGrp.TspClient;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Phone;
using QUAROZO.Domain.Services.Settings;
using QUAROZO.Domain.Utilities;

namespace QUAROZO.Domain.Services.Tapi;

public class TapiService : TspClientApi
{
    private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private readonly ApplicationBaseX _applicationBase;
    /// <summary>
    /// The last SIP state handled; SetSipLoggedIn compares against it, so repeated events of the
    /// same kind do nothing.
    /// </summary>
    private bool _isSipLoggedIn;
    private readonly ConcurrentDictionary<string, IDisposable> _disposableSubscriptions = new ConcurrentDictionary<string, IDisposable>();
    /// <summary>
    /// Id of the last call pushed with a state other than None, or -1 for none; HangupCall(null)
    /// falls back to it.
    /// </summary>
    private int _lastCallId = -1;
    // Maps SfTechGrp.TspClient.Model.ClientCall.ClientCallId to QUAROZO.Domain.Models.Phone.Call.Id.
    // Some CTI impls (e.g., Brekeke, IP-Buddy, NOLP, ...) use alpha-numerics for ClientCallId, QUAROZO.Domain uses unsigned integers at the moment.
    private Dictionary<int, string> _callIdMapping = new Dictionary<int, string>();

    public TapiService(ApplicationBaseX applicationBase)
        : base(applicationBase.CONFIG.TapiAppId, applicationBase.CONFIG.TapiAppName)
    {
        _applicationBase = applicationBase;
        // Surpress TspClient logs, we have our own log entries in the respective handler methods below.
        SetLogLevel(4);

        _applicationBase.EVENTS.SipConnected += OnSipConnected;
        _applicationBase.EVENTS.SipDisconnected += OnSipDisconnected;
    }

    /// <summary>
    /// Async void because it overrides a void callback. The mapping is stored only when the call
    /// got an id other than -1 and TAPI supplied a client id; otherwise later commands fall back to
    /// parsing the client id as a number.
    /// </summary>
    protected override async void OnPlaceCall(string phoneNumber, string requestedClientCallId)
    {
        if (phoneNumber != null)
        {
            var quarozoCallId = await _applicationBase.Telephony.MakeCallAsync(_applicationBase.IsCTI, phoneNumber, string.Empty, null);
            if (quarozoCallId != -1 && !string.IsNullOrWhiteSpace(requestedClientCallId))
            {
                _callIdMapping[quarozoCallId] = requestedClientCallId;
            }
        }
    }

    protected override void OnAcceptCall(string clientCallId)
    {
        // Ignores clientCallId and passes -1 instead of a translated id.
        _applicationBase.Telephony.PhoneOn(-1);
    }

    protected override void OnHoldCall(string clientCallId)
    {
        // Int32.MinValue from TranslateCallId means the id could not be resolved, so the command
        // is dropped; the other handlers below follow the same rule.
        int callId =  TranslateCallId(clientCallId);
        if (callId != Int32.MinValue)
            _applicationBase.Telephony.Hold(callId);
    }

    protected override void OnResumeCall(string clientCallId)
    {
        int callId =  TranslateCallId(clientCallId);
        if (callId != Int32.MinValue)
            _applicationBase.Telephony.Retrieve(callId);
    }

    protected override void OnTransferCall(string clientCallId, string clientCallIdOnHold)
    {
        int callId =  TranslateCallId(clientCallId);
        int onHoldCallId =  TranslateCallId(clientCallIdOnHold);
        // Both ids must resolve; if either fails, no transfer starts.
        if (callId != Int32.MinValue && onHoldCallId != Int32.MinValue)
            _applicationBase.Telephony.AttendedTransfer(callId, onHoldCallId);
    }

    protected override void OnForwardCall(string clientCallId, string phoneNumber)
    {
        int callId =  TranslateCallId(clientCallId);
        if (callId != Int32.MinValue)
            _applicationBase.Telephony.ExecuteTransfer(callId, null, phoneNumber);
    }

    protected override void OnAttendedTransferCall(string clientCallId, string phoneNumber)
    {
    }

    protected override void OnPlayDtmf(string clientCallId, string digits)
    {
        var callId = TranslateCallId(clientCallId);
        if (callId != Int32.MinValue)
            _applicationBase.Telephony.SendDTMF(digits, callId);
    }

    protected override void OnHangupCall(string clientCallId)
    {
        var callId = TranslateCallId(clientCallId);
        if (callId != Int32.MinValue)
            _applicationBase.Telephony.PhoneOff(callId);
    }

    /// <summary>
    /// Searches the mapping by value with a linear scan. With {7: "XY-1"}, "XY-1" gives 7; an
    /// unmapped "12" gives 12; an unmapped non-numeric id gives Int32.MinValue; and a null id
    /// converts to 0.
    /// </summary>
    private int TranslateCallId(string clientCallId)
    {
        int quarozoCallId = Int32.MinValue;
        try
        {
            // First: try to find the quarozo call id in our local mapping table
            quarozoCallId = _callIdMapping.Where(item => item.Value == clientCallId).Select(item => item.Key).First();
        }
        catch (InvalidOperationException)
        {
            // Fallback is to simply convert the alphanumeric string to number, because TAPI had *no* clientCallId when having
            // offered a new call. Thus TspService (CTI plugin) provides us with a call like "3" (integer), which TAPI now returns
            // to us when calling TSPI_lineAnswer or TSPI_lineMakeCall. When converting an alpha string (e.g. BK_123_47) into an 
            // integer, this will throw an Exception in which case we simply use Int32.MinValue.
            try
            {
                quarozoCallId = Convert.ToInt32(clientCallId);
            }
            catch (Exception)
            {
            }
        }
        return quarozoCallId;
    }

    /// <summary>
    /// The reverse direction returns the mapped client id when there is one, otherwise the id as
    /// decimal text (12 becomes "12"), which the numeric fallback above turns back into 12.
    /// </summary>
    private string TranslateCallId(int callId)
    {
        string clientCallId = null;
        if (_callIdMapping.TryGetValue(callId, out clientCallId) == true)
        {
            return clientCallId;
        }
        return Convert.ToString(callId);
    }
    
    /// <summary>
    /// Removes the call from the TAPI client and drops its mapping; a null call means the last
    /// pushed call. _lastCallId is cleared only when it is the call being hung up.
    /// </summary>
    public void HangupCall(Models.Phone.Call call)
    {
        int callId =  call == null ? _lastCallId : call.Id;
        // Nothing is removed when no call is passed and none is tracked.
        if (callId == -1) return;
        RemoveCall(TranslateCallId(callId));
        _callIdMapping.Remove(callId);
        if (callId == _lastCallId) _lastCallId = -1;
    }

    /// <summary>
    /// Pushes the call only when its state maps to something other than None, so Busy, Transfer and
    /// other states mapped to None are not sent and leave _lastCallId unchanged. The peer number is
    /// the CTI target when set, otherwise the call's number, passed through FormatPhoneNumber.
    /// </summary>
    public void SetCall(Models.Phone.Call call)
    {
        if (call == null) return;
        var clientCall = new SfTechGrp.TspClient.Model.ClientCall
        {
            ClientCallId = TranslateCallId(call.Id),
            IsCaller = call.CallDirection == Services.Phone.Telephony.CallDirectionType.Outgoing,
            OwnNumber = ApplicationBaseX.Instance().MyNumber,
            OwnName = ApplicationBaseX.Instance().MyHumanReadableName,
            PeerNumber = FormatPhoneNumber(!string.IsNullOrWhiteSpace(call.CtiTarget) ? call.CtiTarget : call.Number),
            PeerName = call.Name,
            ForwarderNumber = call.RedirectNumber,
            ForwarderName = call.RedirectName,
            CallReason = SfTechGrp.TspClient.Model.CallReason.None,
            ForwardType = SfTechGrp.TspClient.Model.CallForwardType.None
        };
        switch (call.CallState)
        {
            case Models.Phone.CallStateType.Idle:
            case Models.Phone.CallStateType.Dialtone:
                clientCall.ClientCallState = SfTechGrp.TspClient.Model.ClientCallState.Offered;
                break;
            case Models.Phone.CallStateType.Busy:
            case Models.Phone.CallStateType.Transfer:
            case Models.Phone.CallStateType.Congestion:
            case Models.Phone.CallStateType.Updating:
            case Models.Phone.CallStateType.SimulatedCTI:
            case Models.Phone.CallStateType.PreAlerting:
                clientCall.ClientCallState = SfTechGrp.TspClient.Model.ClientCallState.None;
                break;
            case Models.Phone.CallStateType.Hold:
            case Models.Phone.CallStateType.TransferRequestTarget:
                clientCall.ClientCallState = SfTechGrp.TspClient.Model.ClientCallState.OnHold;
                break;
            case Models.Phone.CallStateType.Ringing:
                clientCall.ClientCallState = SfTechGrp.TspClient.Model.ClientCallState.Ringing;
                break;
            case Models.Phone.CallStateType.Active:
                clientCall.ClientCallState = SfTechGrp.TspClient.Model.ClientCallState.Connected;
                break;
            case Models.Phone.CallStateType.Alerting:
            case Models.Phone.CallStateType.OutgoingStarted:
                clientCall.ClientCallState = SfTechGrp.TspClient.Model.ClientCallState.Proceeding;
                break;
            default:
                clientCall.ClientCallState = SfTechGrp.TspClient.Model.ClientCallState.None;
                break;
        }
        if (clientCall.ClientCallState != SfTechGrp.TspClient.Model.ClientCallState.None)
        {
            _lastCallId = call.Id;
            SetCallState(clientCall);
        }
    }

    /// <summary>
    /// Fills a template taken from settings, or from Constants.NUMBER_FORMAT_DEFAULT when the
    /// setting is empty, by replacing every C with the country code, every A with the area code and
    /// every N with the local part. With template "+C (A) N", country code 49, destination code 30
    /// and remainder 123456, the result is "+49 (30) 123456". Null, empty, unparsable or invalid
    /// input comes back unchanged, because every exception is swallowed.
    /// </summary>
    private string FormatPhoneNumber(string callerNumber)
    {
        var formattedPhoneNumber = callerNumber;

        try
        {
            PhoneNumber phoneNumber;

            // Number matching Region DE:
            if (callerNumber.Substring(0, 1) == "+")
            {
                phoneNumber = PhoneNumberUtil.GetInstance().Parse(callerNumber, null);
            }
            else
            {
                phoneNumber = PhoneNumberUtil.GetInstance().Parse(callerNumber, "DE");
            }

            if (PhoneNumberUtil.GetInstance().IsValidNumber(phoneNumber))
            {
                    // The first GetLengthOfNationalDestinationCode digits of the national
                    // significant number form the area code and the rest is the local number; a
                    // length of 0 gives an empty area code.
                    var areaCode = PhoneNumberUtil.GetInstance().GetNationalSignificantNumber(phoneNumber).Substring(0,PhoneNumberUtil.GetInstance().GetLengthOfNationalDestinationCode(phoneNumber)); 
                    var localNumber = PhoneNumberUtil.GetInstance().GetNationalSignificantNumber(phoneNumber).Substring(PhoneNumberUtil.GetInstance().GetLengthOfNationalDestinationCode(phoneNumber));

                    var numberFormat = _applicationBase.Settings.GetStringValue(typeof(SettingTapiNumberFormat));

                    formattedPhoneNumber = !string.IsNullOrEmpty(numberFormat) ? numberFormat : Constants.NUMBER_FORMAT_DEFAULT;

                    formattedPhoneNumber = formattedPhoneNumber.Replace("C", phoneNumber.CountryCode.ToString());
                    formattedPhoneNumber = formattedPhoneNumber.Replace("A", areaCode);
                    formattedPhoneNumber = formattedPhoneNumber.Replace("N", localNumber);
            }
        }
        catch (NumberParseException)
        {
        }
        catch (Exception)
        {
        }

        return formattedPhoneNumber;
    }

    private void OnSipConnected(object sender, EventArgs e)
    {
        SetSipLoggedIn(true);
    }

    private void OnSipDisconnected(object sender, Models.Others.AppEvents.SipDisconnectedEventArgs e)
    {
        SetSipLoggedIn(false);
    }

    #region RegisterUnregister

    /// <summary>
    /// Ignores calls that do not change the state, so a duplicate connect or disconnect event does
    /// not register or unregister again.
    /// </summary>
    private async Task SetSipLoggedIn(bool isSipLoggedIn)
    {
        if (isSipLoggedIn == _isSipLoggedIn) return;

        _isSipLoggedIn = isSipLoggedIn;
        await SetConnectionState();
    }

    /// <summary>
    /// On login it registers first and only then reports canDial; on logout it reports the
    /// disconnected state before unregistering.
    /// </summary>
    private async Task SetConnectionState()
    {
        if (_isSipLoggedIn)
        {
            await RegisterAsync();
            SetConnectionState(canDial: true, isConnected: _isSipLoggedIn);
        }
        else
        {
            SetConnectionState(canDial: false, isConnected: _isSipLoggedIn);
            UnRegister();
        }
    }

    #endregion

    /// <summary>
    /// Resets only the local flag and the reported state, without unregistering, so the next
    /// SipConnected event passes the check in SetSipLoggedIn and registers again.
    /// </summary>
    public void CleanUpData(bool userChanged)
    {
        _isSipLoggedIn = false;
        SetConnectionState(canDial: false, isConnected: false);
    }
}
