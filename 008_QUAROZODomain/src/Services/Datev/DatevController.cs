namespace QUAROZO.Domain.Services.Datev;

using global::Datev.Cti.Buddylib;
using QUAROZO.Domain.Models.Datev;
using QUAROZO.Domain.Models.Phone;
using QUAROZO.Domain.Utilities;
using System.Diagnostics;
using System.IO;


/// <summary>
/// Bridges the phone client and the DATEV telephony interface: registers a COM adapter in the
/// running object table, runs the wrapper process that delivers contact data, and forwards dial,
/// hangup, state and journal events.
/// </summary>
public class DatevController : IDisposable
{
    private static readonly Logging.LoggerService log = Logging.LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private readonly Models.Others.ApplicationBaseX _applicationBase;
    /// <summary>
    /// CLSID looked up in the running object table to find the DATEV notification object;
    /// ConnectDATEV passes it by ref, so it is kept as a field.
    /// </summary>
    private Guid _clsIDDATEV = new("A299D197-E7C3-43E2-8ACC-C608FC2A7806");
    
    private BuddyAdapter _buddyAdapter;
    private uint _regIDAdapter;
    private Guid _uidAdapter;
    private Process? _process;
    private CallHistoryHandler _callhistory;

    internal ComToggleState _comToggleState = ComToggleState.unknown;
    private object _sync = new();
    private Dictionary<string, List<Adressat>> _adressatenList = new();
    private Dictionary<string, List<Institution>> _institutionenList = new();

    public bool IsDatev { get; set; }

    public DatevController()
    {
        this._applicationBase = Models.Others.ApplicationBaseX.Instance();

        // Everything below runs only when the type library is registered; with IsDatev false every
        // public entry point returns early.
        this.IsDatev = DatevHelper.IsDatevTelefonieInstalled();

        if (this.IsDatev)
        {
            // The sink is started before the wrapper process, so the ServiceRunningNotification
            // sent by the wrapper has a receiver.
            this._applicationBase.DatevSink.Start(this.DataReceivedCallback);
            this._callhistory = new CallHistoryHandler(this);

            this._buddyAdapter = new BuddyAdapter(this);
            // Needs _buddyAdapter created on the line above, because its type GUID becomes the
            // running object table key.
            this.EnableComSystem();

            this.StartSDDService();
        }
    }

    public void Dispose()
    {
        // Revokes the registration first, so DATEV can no longer reach the adapter while the sink
        // and wrapper are being torn down.
        this.DisableComSystem();
        this._applicationBase.DatevSink.Stop();
        this.StopSDDService();
    }

    public void StartSDDService()
    {
        string prog = Path.Combine("DatevWrapper.exe");

        // In debug builds, a fixed path, when it exists, takes precedence over the installed location.
        string tmpPath =
            @"C:\Quarolin\client\DatevWrapper\bin\x86\Debug\net8.0-windows\DatevWrapper.exe";
        bool useTmpPath = false;
#if DEBUG
        useTmpPath = File.Exists(tmpPath);
#endif
        if (useTmpPath)
        {
            prog = tmpPath;
        }
        else
        {
            // Installed location: Program Files (x86)\<company short name>\<sanitised product
            // name>\DatevWrapper\DatevWrapper.exe.
            prog = Path.Combine(
                $"{Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)}",
                $"{_applicationBase.CONFIG.WhitelabelCompanyNameShort}",
                $"{_applicationBase.CONFIG.WhitelabelProductNameSanitised}",
                $"DatevWrapper",
                $"DatevWrapper.exe");
        }

        if (!File.Exists(prog))
        {
            log.Error($"Unable starting Datev-Wrapper: {prog}");
            return;
        }

        // The wrapper runs from its own folder so that relative paths inside it resolve next to
        // the executable.
        string workingDir = Path.GetDirectoryName(prog) ?? string.Empty;

        var startInfo = new ProcessStartInfo(prog)
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            WorkingDirectory = workingDir,
            Arguments = $"\"{_applicationBase.CONFIG.WhitelabelCompanyNameShort}\" " +
                        $"\"{_applicationBase.CONFIG.WhitelabelProductNameSanitised}\""
        };

        this._process = Process.Start(startInfo);
    }

    private void StopSDDService()
    {
        if (this._process != null)
        {
            try
            {
                // Kill throws if the process has already exited; that case is ignored so Dispose
                // can still finish.
                this._process.Kill();
            }
            catch (Exception)
            {
                // ignore.
            }

            this._process = null;
        }
    }

    /// <summary>
    /// Runs for every message arriving on the sink; a failure to deserialize one list is logged and
    /// leaves the other list and the existing entries untouched.
    /// </summary>
    private void DataReceivedCallback(string id, string data)
    {
        if (id == Models.IPC.DatevMessages.Adressaten.ID)
        {
            // Contact data ready...
            try
            {
                List<Adressat> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Adressat>>(data);
                this.BuildAdressatenSearchList(list);
            }
            catch (Exception ex)
            {
                log.Error("Unable deserializing DATEV Adressaten", ex);
            }
        }
        else if (id == Models.IPC.DatevMessages.Institutionen.ID)
        {
            // Contact data ready...
            try
            {
                List<Institution> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Institution>>(data);
                this.BuildInstitutionenSearchList(list);
            }
            catch (Exception ex)
            {
                log.Error("Unable deserializing DATEV Institutionen", ex);
            }
        }
        else if (id == Models.IPC.DatevMessages.ServiceRunningNotification.ID)
        {
            // The wrapper announces that it is ready, and both contact lists are requested only
            // then; the answers come back in this callback as Adressaten and Institutionen.
            this._applicationBase.DatevPlug.SendMessage(Models
                .IPC.DatevMessages.RequestAdressaten.ID, "");
            this._applicationBase.DatevPlug.SendMessage(Models.IPC.DatevMessages.RequestInstitutionen.ID, "");
        }
    }

    /// <summary>
    /// Indexes contacts by E.164 number. Telefonnummer is used when present, otherwise
    /// DatevNormierteNummer. Numbers that format to blank are skipped. Contacts sharing a number go
    /// into one list, so a lookup can return several. Entries are only ever added, so a second
    /// delivery appends duplicates.
    /// </summary>
    private void BuildAdressatenSearchList(List<Adressat> list)
    {
        if (list == null)
        {
            return;
        }

        foreach (Adressat a in list)
        {
            foreach (Number n in a.Numbers)
            {
                string number;
                if (!string.IsNullOrWhiteSpace(n.Telefonnummer))
                {
                    // SettingMaxInternLength defaults to 0 when unset; it is passed so short
                    // internal numbers are formatted the same way as in lookups.
                    number = Utilities.Formatter.FormatPhonenumberE164(n.Telefonnummer,
                        this._applicationBase.Settings.GetIntValue(typeof(Services.Settings.SettingMaxInternLength)) ??
                        0, false);
                }
                else
                {
                    number = Utilities.Formatter.FormatPhonenumberE164(n.DatevNormierteNummer,
                        this._applicationBase.Settings.GetIntValue(typeof(Services.Settings.SettingMaxInternLength)) ??
                        0, false);
                }

                if (string.IsNullOrWhiteSpace(number))
                {
                    continue;
                }

                lock (this._sync)
                {
                    if (this._adressatenList.TryGetValue(number, out var existing))
                    {
                        existing.Add(a);
                        this._adressatenList[number] = existing;
                    }
                    else
                    {
                        this._adressatenList.Add(number, [a]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same indexing rules as BuildAdressatenSearchList, applied to institutions.
    /// </summary>
    private void BuildInstitutionenSearchList(List<Institution> list)
    {
        if (list == null)
        {
            return;
        }

        foreach (Institution i in list)
        {
            foreach (Number n in i.Numbers)
            {
                string number;
                if (!string.IsNullOrWhiteSpace(n.Telefonnummer))
                {
                    number = Utilities.Formatter.FormatPhonenumberE164(n.Telefonnummer,
                        this._applicationBase.Settings.GetIntValue(typeof(Services.Settings.SettingMaxInternLength)) ??
                        0, false);
                }
                else
                {
                    number = Utilities.Formatter.FormatPhonenumberE164(n.DatevNormierteNummer,
                        this._applicationBase.Settings.GetIntValue(typeof(Services.Settings.SettingMaxInternLength)) ??
                        0, false);
                }

                if (string.IsNullOrWhiteSpace(number))
                {
                    continue;
                }

                lock (this._sync)
                {
                    if (this._institutionenList.TryGetValue(number, out var existing))
                    {
                        existing.Add(i);
                        this._institutionenList[number] = existing;
                    }
                    else
                    {
                        this._institutionenList.Add(number, [i]);
                    }
                }
            }
        }
    }

    private uint EnableComSystem()
    {
        uint hr = 0;
        // The adapter's type GUID is the key it is registered under in the running object table.
        this._uidAdapter = this._buddyAdapter.GetType().GUID;

        hr = QUAROZO.Utilities.ROT.RegisterActiveObject(this._buddyAdapter, ref this._uidAdapter, 0, ref this._regIDAdapter);

        // State is set to Connected even when hr is nonzero, so DisableComSystem will still call
        // Revoke for a failed registration.
        this._comToggleState = ComToggleState.Connected;

        if (hr != 0)
        {
            log.Error("Unable registering DATEV-Buddy-Adapter");
        }

        return hr;
    }

    private void DisableComSystem()
    {
        // Guards against a second revoke when Dispose runs more than once.
        if (this._comToggleState == ComToggleState.Connected)
        {
            this._comToggleState = ComToggleState.Disconnected;
            QUAROZO.Utilities.ROT.RevokeActiveObject(this._regIDAdapter, 0);
        }
    }

    /// <summary>
    /// Looks up the DATEV object on every call instead of caching it, so a restart of DATEV is
    /// picked up on the next event. Returns false when it is absent or does not implement
    /// IDatevCtiNotification.
    /// </summary>
    private bool ConnectDATEV(out IDatevCtiNotification? objNotification)
    {
        log.Debug(string.Empty);

        object objCtiNotification = null;
        uint uliIndex = 0;
        objNotification = null;

        // is there a disp with CLSID_CTIDATEVCOMUSERSYS CTI object in the running object table?
        QUAROZO.Utilities.ROT.GetActiveObject(ref this._clsIDDATEV, ref uliIndex, ref objCtiNotification);
        if (objCtiNotification != null)
        {
            try
            {
                objNotification = objCtiNotification as IDatevCtiNotification;

                if (objNotification != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.Debug(string.Empty, ex);
                return false;
            }
        }

        log.Debug("DATEV active object nicht gefunden");

        return false;
    }

    /// <summary>
    /// Returns true if the number matches an Adressat, an Institution, or both; a list with no
    /// match comes back as null. Blank numbers never match. The key must already be in the same
    /// E.164 form used when building the index.
    /// </summary>
    internal bool LookupAdressat(string number, out List<Adressat> adressaten, out List<Institution> institutionen)
    {
        adressaten = null;
        institutionen = null;

        lock (this._sync)
        {
            var foundAdressaten = false;
            var foundInstitutionen = false;

            if (!string.IsNullOrWhiteSpace(number))
            {
                foundAdressaten = this._adressatenList.TryGetValue(number, out adressaten);
                foundInstitutionen = this._institutionenList.TryGetValue(number, out institutionen);
            }

            if (!foundAdressaten)
            {
                adressaten = null;
            }

            if (!foundInstitutionen)
            {
                institutionen = null;
            }

            if (!foundAdressaten && !foundInstitutionen)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Sends a call to DATEV either from a live call or, when call is null, rebuilt from the
    /// history entry with callHistoryId. Calls without a DATEV CallID are not sent.
    /// </summary>
    public void DatevKlick(Call call, string notes, long callHistoryId = 0)
    {
        if (!this.IsDatev)
        {
            return;
        }

        if (call == null && callHistoryId == 0)
        {
            log.Error("Missing parameters. DATEV-Klick cancelled");
            return;
        }

        log.Debug(string.Empty);

        CallData? callData = null;
        
        if (call != null)
        {
            callData = call.DatevCallData;
        }
        else
        {
            var historyItem = this._callhistory.GetCallFromTS2goID(callHistoryId);

            if (historyItem != null)
            {
                callData = new CallData()
                {
                    AdressatenId = historyItem.AdressatenId,
                    Adressatenname = historyItem.Adressatenname,
                    Begin = historyItem.Begin,
                    End = historyItem.Begin.AddSeconds(historyItem.Duration ?? 0),
                    CalledNumber = historyItem.Number,
                    CallID = historyItem.DatevId,
                    Direction = historyItem.Direction == "in" ? ENUM_DIRECTION.CTI_Eingehend : ENUM_DIRECTION.CTI_Ausgehend,
                    DataSource = historyItem.DataSource,
                    CallState = (ENUM_CALLSTATE)(historyItem.CallState ?? (long)ENUM_CALLSTATE.CTI_TELEPHONIEEND)
                };
            }
        }

        if (callData == null)
        {
            log.Error("No call data found. DATEV-Klick cancelled");
            return;
        }

        callData.Note = notes;

        if (!string.IsNullOrWhiteSpace(callData.CallID))
        {
            if (this.ConnectDATEV(out var objNotification))
            {
                log.Debug("objNotification.NewCall");
                objNotification.NewCall(callData);
            }
        }
    }

    internal void NewCall(Call call)
    {
        if (!this.IsDatev)
        {
            return;
        }

        log.Debug(string.Empty);

        if (call == null || call.DatevCallData == null)
        {
            log.Warn("Missing DATEV call data");
            return;
        }

        // Only an exactly empty CallID is skipped here; null or whitespace is still forwarded,
        // unlike in DatevKlick.
        if (call.DatevCallData.CallID != string.Empty)
        {
            if (this.ConnectDATEV(out var objNotification))
            {
                log.Debug("objNotification.NewCall");
                objNotification.NewCall(call.DatevCallData);
            }
        }
    }

    internal void NewJournal(CallData objCallData)
    {
        if (!this.IsDatev)
        {
            return;
        }

        log.Debug(string.Empty);

        if (this.ConnectDATEV(out var objNotification))
        {
            objNotification.NewJournal(objCallData);
        }
    }

    internal void CallStateChanged(Call call)
    {
        if (!this.IsDatev)
        {
            return;
        }

        log.Debug(string.Empty);

        if (call == null || call.DatevCallData == null)
        {
            log.Warn("Missing DATEV call data");
            return;
        }

        if (this.ConnectDATEV(out var objNotification))
        {
            objNotification.CallStateChanged(call.DatevCallData);
        }
    }

    internal void CallAdressatChanged(ref CallData objCallData)
    {

    }

    /// <summary>
    /// Every synchronised item gets a fresh DatevId, so these entries never carry the CallID of the
    /// live call.
    /// </summary>
    internal void UpdateCallhistory(ICollection<Models.CallHistory.CallHistoryItem> history)
    {
        if (!this.IsDatev || history == null)
        {
            return;
        }

        log.Debug(string.Empty);

        List<Models.Database.DatevCallhistory.HistoryItem> list = [];

        foreach (Models.CallHistory.CallHistoryItem item in history)
        {
            list.Add(new Models.Database.DatevCallhistory.HistoryItem
            {
                TeamSipId = item.Id,
                Begin = item.SentTime.Truncate(TimeSpan.FromSeconds(1)),
                Direction = item.Direction == Models.Others.DirectionType.In ? "in" : "out",
                CallState = (long)DatevHelper.TranslateCallHistoryItemStatus(item.Status),
                Number = Utilities.Formatter.FormatPhonenumberE164(item.Number,
                    this._applicationBase.Settings.GetIntValue(typeof(Services.Settings.SettingMaxInternLength)) ?? 0,
                    false),
                DatevId = Guid.NewGuid().ToString(),
                Duration = item.Dauer
            });
        }

        this._callhistory.SynchronizeAsync(list);
    }

    internal void AddCall(Call call)
    {
        if (!this.IsDatev || call == null)
        {
            return;
        }

        var callItem = new Models.Database.DatevCallhistory.HistoryItem()
        {
            AdressatenId = call.DatevCallData?.AdressatenId ?? string.Empty,
            Adressatenname = call.DatevCallData?.Adressatenname ?? string.Empty,
            DataSource = call.DatevCallData?.DataSource ?? string.Empty,
            Begin = call.StartTime.Truncate(TimeSpan.FromSeconds(1)),
            End = call.EndTime.Truncate(TimeSpan.FromSeconds(1)),
            Direction = call.CallDirection == Services.Phone.Telephony.CallDirectionType.Incoming ? "in" : "out",
            Number = call.Number,
            DatevId = call.DatevCallData?.CallID ?? string.Empty,
            Duration = (long)(call.EndTime - call.StartTime).TotalSeconds
        };

        this._callhistory.AddCallAsync(callItem);
    }

    private async Task DialAsync(IDatevCtiData objCallData)
    {
        log.Debug(string.Empty);

        try
        {
            var callId = Guid.NewGuid();

            // The call ID is generated here; the same GUID string goes into DATEV's object and
            // into the CallData passed with the make-call event.
            objCallData.CallID = callId.ToString();
            objCallData.CallState = ENUM_CALLSTATE.CTI_TELEPHONIESTART;
            objCallData.Direction = ENUM_DIRECTION.CTI_Ausgehend;

            objCallData.Begin = DateTime.Now;
            // End is set equal to Begin while the call starts; the real end is filled in later.
            objCallData.End = objCallData.Begin;

            CallData callData = new CallData()
            {
                AdressatenId = objCallData.AdressatenId,
                Adressatenname = objCallData.Adressatenname,
                CalledNumber = objCallData.CalledNumber,
                DataSource = objCallData.DataSource,
                CallID = callId.ToString(),
                SyncID = objCallData.SyncID,
                CallState = objCallData.CallState,
                Direction = objCallData.Direction,
                Begin = objCallData.Begin,
                End = objCallData.End
            };

            this._applicationBase.EVENTS.RaiseMakeCall(new Models.Others.AppEvents.MakeCallEventArgs(
                objCallData.CalledNumber, string.Empty, callData));
        }
        catch (Exception)
        {
            log.Error("Unable starting DATEV call");
        }
    }

    private void Drop(IDatevCtiData objCallData)
    {
        log.Debug(string.Empty);

        this._applicationBase.Telephony.HangupDatevCall(objCallData);
    }

    public void OnDial(IDatevCtiData objCallData)
    {
        log.Debug(string.Empty);

        // Fire-and-forget keeps the COM callback from blocking while the call is set up.
        _ = this.DialAsync(objCallData);
    }

    public void OnDrop(IDatevCtiData objCallData)
    {
        log.Debug(string.Empty);

        this.Drop(objCallData);
    }

    public void OnGetCallData(IDatevCtiData objCallData)
    {
        log.Debug(string.Empty);
    }
}
