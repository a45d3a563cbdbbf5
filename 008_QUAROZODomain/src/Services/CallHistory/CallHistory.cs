/*
 * Loads the call history from the REST service at most once every 10 seconds and caches it on the
 * instance. A static semaphore serialises loads across instances. After a non-null load it checks
 * for missed calls newer than a stored timestamp, passes the list to DatevController if one is
 * present, and raises a list-update event.
 */
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

#nullable disable
namespace QUAROZO.Domain.Services.CallHistory
{
  public class CallHistory : IDisposable
  {
    private ApplicationBaseX _applicationBase;
    private ICollection<CallHistoryItem> _callHistory;
    public ICollection<CallHistoryItem> CallHistoryList => this._callHistory;
    /// <summary>
    /// Time of the last completed load; it starts at MinValue, so the first call always loads.
    /// </summary>
    private DateTime _lastCalllistUpdate = DateTime.MinValue;
    private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    private static SemaphoreSlim s_mutex = new SemaphoreSlim(1, 1);

    public CallHistory() => this._applicationBase = ApplicationBaseX.Instance();

    public void Dispose()
    {
    }

    public async Task LoadCallHistoryAsync(CancellationToken cancellationToken)
    {
      // With the last update at 12:00:00, a call at 12:00:05 returns at once because 12:00:10 is
      // still in the future.
      if (this._lastCalllistUpdate.AddSeconds(10.0).Ticks > DateTime.Now.Ticks)
        return;
      // The semaphore is static, so all instances share one load at a time; the wait observes
      // the shutdown token, not the caller's token. It is taken before the try, so a wait
      // cancelled by shutdown releases nothing.
      await CallHistory.s_mutex.WaitAsync(this._applicationBase.ApplicationShutdowncancellationToken);
      try
      {
        if (this._applicationBase.ApplicationShutdowncancellationToken.IsCancellationRequested)
          return;
        CallHistory.log.Debug("LoadCallHistoryAsync");
        // A null task from the service becomes a completed null result. A null list still replaces
        // the cache but skips the check and the events.
        ICollection<CallHistoryItem> collection = await (RESTWebservice.Instance().GetCallHistoryAsync(0, -1, -1, cancellationToken, false) ?? Task.FromResult<ICollection<CallHistoryItem>>((ICollection<CallHistoryItem>) null));
        this._callHistory = collection;
        if (this._callHistory != null)
        {
          await this.CheckForMissingCallsAsync();
          this._applicationBase.DatevController?.UpdateCallhistory(this._callHistory);
          this._applicationBase.EVENTS.RaiseCalllistUpdate(new EventArgs());
        }
        CallHistory.log.DebugEx(3, "<-- LoadCallHistoryAsync");
      }
      finally
      {
        CallHistory.s_mutex.Release();
      }
      // Not reached after the early shutdown return or an exception, so a failed load does not
      // start the 10 s throttle window.
      this._lastCalllistUpdate = DateTime.Now;
    }

    private async Task CheckForMissingCallsAsync()
    {
      await Task.Run((Action) (() =>
      {
        if (this._callHistory == null)
          return;
        try
        {
          // Max over no missed calls throws InvalidOperationException, which the catch logs, so no
          // event is raised.
          DateTime dateTime = this._callHistory.Where<CallHistoryItem>((Func<CallHistoryItem, bool>) (item => item.Status == CallStatusType.Missed)).Select<CallHistoryItem, DateTime>((Func<CallHistoryItem, DateTime>) (item => item.SentTime)).Max();
          string global = SettingsController.GetGlobal("LastMissedCallTimestamp");
          // The stored value is read as ticks. Nothing stored, or a newest missed call at 150
          // ticks against a stored 100, raises the event; a non-numeric value throws
          // FormatException and is logged.
          if (!string.IsNullOrWhiteSpace(global) && dateTime.Ticks <= Convert.ToInt64(global))
            return;
          this._applicationBase.EVENTS.RaiseMissedCallsAvailable(true);
        }
        catch (Exception ex)
        {
          CallHistory.log.Error("Error detecting new missed calls", ex);
        }
      })).ConfigureAwait(false);
    }

    public enum FilterType
    {
      All,
      Missed,
      In,
      Out,
    }
  }
}
