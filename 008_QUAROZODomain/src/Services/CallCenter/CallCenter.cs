/*
 * Keeps the agent's call-center queue states in a static dictionary keyed by queue id. The
 * dictionary is refreshed from the REST service by two timers and by explicit loads, and status
 * changes are sent back through the same service. A static SemaphoreSlim is taken by polling,
 * loading and status setting, so only one of them reads and rewrites the dictionary at a time.
 * After a refresh, queues that disappeared raise a removed event, and each received queue passes
 * through QueueHasChanged, which raises a changed event and may raise ForcedLogout. Screen lock
 * and unlock and remote connect and disconnect log all queues off or on, each gated by a setting.
 */
using Microsoft.EntityFrameworkCore;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Services.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

#nullable disable
namespace QUAROZO.Domain.Services.CallCenter
{
  public class CallCenter : IDisposable
  {
    private ApplicationBaseX _applicationBase;
    /// <summary>
    /// On-demand poll timer; the callback-only constructor leaves it stopped until StartPolling
    /// gives it a due time and period.
    /// </summary>
    private Timer _timer;
    private Timer _permanentTimer;
    /// <summary>
    /// Number of outstanding StartPolling calls; it is only changed under the static lock, and the
    /// timer stops when it drops to zero.
    /// </summary>
    private int _pollingTimerInstances;
    private const int POLLING_INTERVAL = 10000;
    private const int PERMANENT_POLLING_INTERVAL = 60000;
    private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Shared by every instance and only changed while s_mutex is held.
    /// </summary>
    private static Dictionary<int, Models.CallCenter.CallCenterQueue> _queues = new Dictionary<int, Models.CallCenter.CallCenterQueue>();
    /// <summary>
    /// Initial and maximum count of 1, so at most one caller holds it.
    /// </summary>
    private static SemaphoreSlim s_mutex = new SemaphoreSlim(1, 1);
    private static readonly object _pollingTimerInstancesLock = new object();

    public event EventHandler<Models.CallCenter.CallCenterQueue> ForcedLogout;

    public CallCenter()
    {
      this._applicationBase = ApplicationBaseX.Instance();
      this._timer = new Timer(new TimerCallback(this.PollTimerChanged));
      // Fires 3 ms after construction and then every 60000 ms, whether or not StartPolling was
      // called.
      this._permanentTimer = new Timer(new TimerCallback(this.PermanentPollTimerChanged), null, 3, 60000);
      this._applicationBase.EVENTS.SessionChanged += new AppEvents.SessionChangedEventHandler(this.OnSessionChanged);
    }

    /// <summary>
    /// Stops only the on-demand timer, through one StopPolling decrement.
    /// </summary>
    public void Dispose() => this.StopPolling();

    private void OnSessionChanged(AppEvents.SessionChangedEventArgs e)
    {
      // Session changes are ignored unless the user is a call-center agent.
      if (!this._applicationBase.IsCallCenterAgent)
        return;
      switch (e.Reason)
      {
        case SessionChangedReason.SessionLock:
          // A missing setting reads as false through GetValueOrDefault, so nothing is done. Queue
          // id 0 selects every queue, and the returned task is not awaited, so the handler returns
          // at once.
          if (!this._applicationBase.Settings.GetBoolValue(typeof (SettingCallCenterlogoutQueuesOnScreenlock)).GetValueOrDefault())
            break;
          CallCenter.log.Debug("Logout all queues because of screen locked");
          CallCenter.SetQueueStatusAsync(0, Models.CallCenter.CallCenterAgentStatusType.Offline, this._applicationBase.ApplicationShutdowncancellationToken);
          break;
        case SessionChangedReason.SessionUnlock:
          if (!this._applicationBase.Settings.GetBoolValue(typeof (SettingCallCenterloginQueuesOnScreenunlock)).GetValueOrDefault())
            break;
          CallCenter.log.Debug("Login all queues because of screen unlocked");
          CallCenter.SetQueueStatusAsync(0, Models.CallCenter.CallCenterAgentStatusType.Active, this._applicationBase.ApplicationShutdowncancellationToken);
          break;
        case SessionChangedReason.RemoteDisconnect:
          if (!this._applicationBase.Settings.GetBoolValue(typeof (SettingCallCenterLogoutQueuesOnQuit)).GetValueOrDefault())
            break;
          CallCenter.log.Debug("Logout all queues because of remote disconnect");
          CallCenter.SetQueueStatusAsync(0, Models.CallCenter.CallCenterAgentStatusType.Offline, this._applicationBase.ApplicationShutdowncancellationToken);
          break;
        // A remote connect is gated by the login-on-start setting, not by a separate remote
        // setting.
        case SessionChangedReason.RemoteConnect:
          if (!this._applicationBase.Settings.GetBoolValue(typeof (SettingCallCenterLoginQueuesOnStart)).GetValueOrDefault())
            break;
          CallCenter.log.Debug("Logon all queues because of remote connect");
          CallCenter.SetQueueStatusAsync(0, Models.CallCenter.CallCenterAgentStatusType.Active, this._applicationBase.ApplicationShutdowncancellationToken);
          break;
      }
    }

    private void PollTimerChanged(object o)
    {
      // Not awaited, so the timer thread does not wait for the poll; both timers share this path
      // and the semaphore.
      this.PollCallCenterDataAsync(this._applicationBase.ApplicationShutdowncancellationToken);
    }

    private void PermanentPollTimerChanged(object o)
    {
      this.PollCallCenterDataAsync(this._applicationBase.ApplicationShutdowncancellationToken);
    }

    public void StartPolling()
    {
      // Each call restarts the 10 s countdown. Two StartPolling calls followed by one StopPolling
      // leave the count at 1 and the timer running; a second StopPolling stops it.
      lock (CallCenter._pollingTimerInstancesLock)
      {
        this._timer.Change(10000, 10000);
        ++this._pollingTimerInstances;
      }
    }

    public void StopPolling()
    {
      lock (CallCenter._pollingTimerInstancesLock)
      {
        // An unmatched StopPolling takes the count to -1; the timer is then stopped and the count
        // is reset to 0.
        --this._pollingTimerInstances;
        if (this._pollingTimerInstances > 0)
          return;
        this._timer.Change(-1, -1);
        this._pollingTimerInstances = 0;
      }
    }

    /// <summary>
    /// Returns Item1 of the agent info, or false when the tuple is null or a NotSupportedException
    /// occurs; other exceptions reach the caller.
    /// </summary>
    public static async Task<bool> IsAgentAsync()
    {
      bool isAgent = false;
      try
      {
        Tuple<bool, IDictionary<string, object>> tuple = await RESTWebservice.Instance().GetAgentInfoAsync(ApplicationBaseX.Instance().ApplicationShutdowncancellationToken, false);
        isAgent = tuple?.Item1 ?? false;
      }
      catch (NotSupportedException ex)
      {
        CallCenter.log.Warn(ex.Message);
      }
      return isAgent;
    }

    /// <summary>
    /// Always raises the changed event first, then checks whether this queue's forced logout is
    /// due.
    /// </summary>
    private void QueueHasChanged(Models.CallCenter.CallCenterQueue queue)
    {
      ApplicationBaseX.Instance().EVENTS.RaiseCallCenterQueueChanged(queue);
      try
      {
        // If the settings database already holds an elapsed forced-logout time for this queue,
        // ForcedLogout is not raised again.
        if (CallCenter.IsForcedLogoutAlreadyActiveForQueue(queue.Id))
          return;
        DateTimeOffset? forcedLogoutAt = queue.ForcedLogoutAt;
        if (!forcedLogoutAt.HasValue)
          return;
        DateTimeOffset now = DateTimeOffset.Now;
        // True only when the server's forced-logout time is in the past, e.g. 09:00 seen at 09:05
        // raises the event and 09:10 does not.
        bool forcedLogoutPassed = forcedLogoutAt.GetValueOrDefault() < now;
        // Copied to a local so that an unsubscription between the null check and the call cannot
        // leave a null delegate.
        EventHandler<Models.CallCenter.CallCenterQueue> forcedLogout = this.ForcedLogout;
        if (!forcedLogoutPassed || forcedLogout == null)
          return;
        // Any exception from the database check or from a subscriber is caught and discarded, so
        // it cannot end the loop in the polling caller.
        forcedLogout(this, queue);
      }
      catch (Exception ex)
      {
      }
    }

    public async Task PollCallCenterDataAsync(CancellationToken cancellationToken)
    {
      // Waits synchronously, blocking the timer thread. A cancelled wait throws before the try, so
      // nothing is released.
      CallCenter.s_mutex.Wait(cancellationToken);
      try
      {
        // A null reply leaves the dictionary and events untouched.
        if ((List<Models.CallCenter.CallCenterQueue>) await RESTWebservice.Instance().GetQueueStatusAsync(0, cancellationToken, false) is List<Models.CallCenter.CallCenterQueue> queueList)
        {
          // The id comparer yields cached queues whose id is missing from the reply. For example,
          // cache {1,2,3} and reply {2,3} raise a removed event for queue 1 only.
          foreach (Models.CallCenter.CallCenterQueue callCenterQueue in CallCenter._queues.Values.Except<Models.CallCenter.CallCenterQueue>((IEnumerable<Models.CallCenter.CallCenterQueue>) queueList, (IEqualityComparer<Models.CallCenter.CallCenterQueue>) new CallCenterQueueComparer()))
            ApplicationBaseX.Instance().EVENTS.RaiseCallCenterQueueRemoved(callCenterQueue);
          // The dictionary is rebuilt from the reply. Add throws on a repeated id, and because
          // only NotSupportedException is caught, that exception propagates after the finally
          // releases the semaphore.
          CallCenter._queues.Clear();
          foreach (Models.CallCenter.CallCenterQueue queue in queueList)
          {
            CallCenter._queues.Add(queue.Id, queue);
            this.QueueHasChanged(queue);
          }
        }
      }
      catch (NotSupportedException ex)
      {
        CallCenter.log.Warn(ex.Message);
      }
      finally
      {
        CallCenter.s_mutex.Release();
      }
    }

    /// <summary>
    /// Refreshes the dictionary like a poll but raises no events. It returns the reply, or null
    /// when the service returns null or throws NotSupportedException.
    /// </summary>
    public static async Task<List<Models.CallCenter.CallCenterQueue>> LoadAllQueuesAsync(
      CancellationToken cancellationToken)
    {
      await CallCenter.s_mutex.WaitAsync(cancellationToken);
      CallCenter.log.Debug("LoadAllQueuesAsync");
      try
      {
        List<Models.CallCenter.CallCenterQueue> queueList = (List<Models.CallCenter.CallCenterQueue>) await RESTWebservice.Instance().GetQueueStatusAsync(0, cancellationToken, false);
        if (queueList != null)
        {
          CallCenter._queues.Clear();
          foreach (Models.CallCenter.CallCenterQueue queue in queueList)
            CallCenter._queues.Add(queue.Id, queue);
        }
        return queueList;
      }
      catch (NotSupportedException ex)
      {
        CallCenter.log.Warn(ex.Message);
      }
      finally
      {
        CallCenter.s_mutex.Release();
      }
      return (List<Models.CallCenter.CallCenterQueue>) null;
    }

    public static async Task SetQueueStatusAsync(
      int queueId,
      Models.CallCenter.CallCenterAgentStatusType agentStatus,
      CancellationToken cancellationToken)
    {
      await CallCenter.s_mutex.WaitAsync(cancellationToken);
      CallCenter.log.Debug($"SetQueueStatusAsync: queueId={Convert.ToString(queueId)}, agentStatus={agentStatus}");
      try
      {
        // Pause-type requests are applied queue by queue from the cached states; every other
        // status goes to the server in one call with the given id.
        if (agentStatus == Models.CallCenter.CallCenterAgentStatusType.Unpause || agentStatus == Models.CallCenter.CallCenterAgentStatusType.Paused || agentStatus == Models.CallCenter.CallCenterAgentStatusType.Reworking)
        {
          List<Models.CallCenter.CallCenterQueue> touchedQueues = new List<Models.CallCenter.CallCenterQueue>();
          foreach (Models.CallCenter.CallCenterQueue queue in CallCenter._queues.Values)
          {
            if (queueId == 0 || queue.Id == queueId)
            {
              // Unpause only applies to queues in Paused or Reworking, and Paused or Reworking
              // only apply to Active queues. With queueId 0, Paused, and a cache of {1 Active, 2
              // Paused}, only queue 1 is sent.
              if (agentStatus == Models.CallCenter.CallCenterAgentStatusType.Unpause && (queue.Status == Models.CallCenter.CallCenterAgentStatusType.Paused || queue.Status == Models.CallCenter.CallCenterAgentStatusType.Reworking) || (agentStatus == Models.CallCenter.CallCenterAgentStatusType.Paused || agentStatus == Models.CallCenter.CallCenterAgentStatusType.Reworking) && queue.Status == Models.CallCenter.CallCenterAgentStatusType.Active)
              {
                // The server receives Active in place of Unpause; only the first queue of each
                // reply is kept.
                if ((List<Models.CallCenter.CallCenterQueue>) await RESTWebservice.Instance().SetQueueStatusAsync(queue.Id, agentStatus == Models.CallCenter.CallCenterAgentStatusType.Unpause ? Models.CallCenter.CallCenterAgentStatusType.Active : agentStatus, cancellationToken, false) is List<Models.CallCenter.CallCenterQueue> queueList)
                {
                  Models.CallCenter.CallCenterQueue callCenterQueue = queueList.FirstOrDefault<Models.CallCenter.CallCenterQueue>();
                  if (callCenterQueue != null)
                    touchedQueues.Add(callCenterQueue);
                }
              }
            }
          }
          // The cache is updated after the loop because changing the dictionary while enumerating
          // its Values would throw InvalidOperationException.
          foreach (Models.CallCenter.CallCenterQueue queue in touchedQueues)
          {
            // Remove before Add replaces an existing entry; Remove does nothing for a new id.
            CallCenter._queues.Remove(queue.Id);
            CallCenter._queues.Add(queue.Id, queue);
            // This method is static, so the change goes through the application's CallCenter
            // instance, which must be set.
            ApplicationBaseX.Instance().CallCenter.QueueHasChanged(queue);
          }
        }
        else if ((List<Models.CallCenter.CallCenterQueue>) await RESTWebservice.Instance().SetQueueStatusAsync(queueId, agentStatus, cancellationToken, false) is List<Models.CallCenter.CallCenterQueue> queueList)
        {
          foreach (Models.CallCenter.CallCenterQueue queue in queueList)
          {
            CallCenter._queues.Remove(queue.Id);
            CallCenter._queues.Add(queue.Id, queue);
            ApplicationBaseX.Instance().CallCenter.QueueHasChanged(queue);
          }
        }
      }
      catch (NotSupportedException ex)
      {
        CallCenter.log.Warn(ex.Message);
      }
      finally
      {
        CallCenter.s_mutex.Release();
      }
    }

    /// <summary>
    /// Inserts or updates the row for the queue, storing DateTimeOffset.Ticks (the clock time,
    /// ignoring the offset), or null to clear it. On failure the error is logged and rethrown, and
    /// the uncommitted transaction is rolled back when it is disposed.
    /// </summary>
    public static void SaveForcedLogout(int queueId, DateTimeOffset? forcedLogoutAt)
    {
      using (SettingsContext settingsContext = new SettingsContext())
      {
        using (Microsoft.EntityFrameworkCore.Storage.IDbContextTransaction contextTransaction = settingsContext.Database.BeginTransaction())
        {
          try
          {
            Queue entity = settingsContext.Queues.FirstOrDefault<Queue>(q => q.Id == queueId);
            if (entity != null)
            {
              Queue queue = entity;
              DateTimeOffset? nullable = forcedLogoutAt;
              long? nullable1 = nullable.HasValue ? new long?(nullable.GetValueOrDefault().Ticks) : new long?();
              queue.ForcedLogoutAt = nullable1;
            }
            else
            {
              Queue queue = new Queue();
              queue.Id = queueId;
              DateTimeOffset? nullable = forcedLogoutAt;
              long? nullable2 = nullable.HasValue ? new long?(nullable.GetValueOrDefault().Ticks) : new long?();
              queue.ForcedLogoutAt = nullable2;
              entity = queue;
              settingsContext.Queues.Add(entity);
            }
            settingsContext.SaveChanges();
            contextTransaction.Commit();
          }
          catch (Exception ex)
          {
            CallCenter.log.Error("Error saving forced logout");
            throw;
          }
        }
      }
    }

    private static bool IsForcedLogoutAlreadyActiveForQueue(int queueId)
    {
      using (SettingsContext settingsContext = new SettingsContext())
      {
        try
        {
          Queue queue = settingsContext.Queues.FirstOrDefault<Queue>(q => q.Id == queueId);
          if (queue != null)
          {
            long? forcedLogoutAt = queue.ForcedLogoutAt;
            long now = DateTimeOffset.Now.Ticks;
            // The non-short-circuit & still needs HasValue. A null value reads as 0 ticks, so 0 <=
            // now is true, but the result is false; a stored value of 10:00 read at 10:05 gives
            // true.
            return forcedLogoutAt.GetValueOrDefault() <= now & forcedLogoutAt.HasValue;
          }
          return false;
        }
        catch (Exception ex)
        {
          CallCenter.log.Error("Error loading editable contact sources");
          throw;
        }
      }
    }

    /// <summary>
    /// Deletes every row in the Queue table; errors are logged and not rethrown.
    /// </summary>
    public static void DeleteAllForcedLogoutEntries()
    {
      using (SettingsContext settingsContext = new SettingsContext())
      {
        try
        {
          RelationalDatabaseFacadeExtensions.ExecuteSqlRaw(settingsContext.Database, "DELETE FROM Queue");
          settingsContext.SaveChanges();
        }
        catch (Exception ex)
        {
          CallCenter.log.Error("Error deleting forced logout entries in queues", ex);
        }
      }
    }
  }
}
