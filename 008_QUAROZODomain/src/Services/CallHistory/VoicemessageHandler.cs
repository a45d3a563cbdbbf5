/*
 * Fetches the voice message list from the REST service and starts a download of each message's
 * audio into a .wav file named by id under the voice message folder. It then checks whether any
 * message is newer than a stored timestamp and raises an update event. Downloads run on the thread
 * pool and are not awaited by the loader. The ids of running downloads are kept in a set guarded
 * by a static lock.
 */
using QUAROZO.Domain.Models.CallHistory;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

#nullable disable
namespace QUAROZO.Domain.Services.CallHistory
{
  public class VoicemessageHandler : IDisposable
  {
    private ApplicationBaseX _applicationBase;
    private ICollection<VoicemessageItem> _voicemessages;
    /// <summary>
    /// Holds each voice message id while its download runs; only changed under the static lock.
    /// </summary>
    private HashSet<long> _runningDownloads = new HashSet<long>();
    private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    private static readonly object _runningDownloadsListLock = new object();

    public ICollection<VoicemessageItem> VoicemessageList => this._voicemessages;

    public VoicemessageHandler() => this._applicationBase = ApplicationBaseX.Instance();

    public void Dispose()
    {
    }

    public async Task LoadVoicemessagesAsync(CancellationToken cancellationToken)
    {
      await Task.Run((Func<Task>) (async () =>
      {
        // A null task from the service becomes a null list, which skips the downloads.
        ICollection<VoicemessageItem> collection = await (RESTWebservice.Instance().GetVoicemessagesAsync(new int?(), -1, cancellationToken, false) ?? Task.FromResult<ICollection<VoicemessageItem>>((ICollection<VoicemessageItem>) null));
        this._voicemessages = collection;
      })).ConfigureAwait(false);
      if (this._voicemessages != null)
      {
        foreach (VoicemessageItem voicemessage in (IEnumerable<VoicemessageItem>) this._voicemessages)
        {
          // Cancellation is only checked between download starts. Returning here also skips the
          // new-message check and the update event.
          if (cancellationToken.IsCancellationRequested)
            return;
          // Not awaited, so the loop only starts the downloads; the update event can be raised
          // before the files exist.
          this.StartDownloadVoicemessageAsync(voicemessage.Id, cancellationToken);
        }
      }
      // Runs even for a null list; the check returns early in that case.
      await this.CheckForMissingVoicemessagesAsync();
      this._applicationBase.EVENTS.RaiseVoicemessagesUpdate(new EventArgs());
    }

    public async Task StartDownloadVoicemessageAsync(
      long voicemessageId,
      CancellationToken cancellationToken)
    {
      await Task.Run((Func<Task>) (async () =>
      {
        lock (VoicemessageHandler._runningDownloadsListLock)
          this._runningDownloads.Add(voicemessageId);
        try
        {
          // An existing file counts as already downloaded, so each id is fetched at most once
          // while its file remains. A non-null empty reply writes an empty file.
          string filePath = Constants.VoicemessagesPath + "\\" + voicemessageId.ToString() + ".wav";
          if (!File.Exists(filePath))
          {
            byte[] buffer = await (RESTWebservice.Instance().GetVoicemessageDataAsync(voicemessageId, cancellationToken, false) ?? Task.FromResult<byte[]>((byte[]) null));
            if (buffer != null)
              File.WriteAllBytes(filePath, buffer);
          }
        }
        catch (Exception ex)
        {
          VoicemessageHandler.log.Error("Error downloading voicemessage ID: " + voicemessageId.ToString(), ex);
        }
        // Runs after the catch, so the id leaves the set whether the download succeeded or failed.
        lock (VoicemessageHandler._runningDownloadsListLock)
          this._runningDownloads.Remove(voicemessageId);
      }));
    }

    private async Task CheckForMissingVoicemessagesAsync()
    {
      await Task.Run((Action) (() =>
      {
        // An empty list returns here, so Max below always has at least one item.
        if (this._voicemessages == null || this._voicemessages.Count <= 0)
          return;
        try
        {
          DateTime dateTime = this._voicemessages.Select<VoicemessageItem, DateTime>((Func<VoicemessageItem, DateTime>) (item => item.SentTime)).Max();
          string global = QUAROZO.Domain.Models.Database.Settings.SettingsController.GetGlobal("LastVoicemessageTimestamp");
          // With a stored 100 ticks and a newest message at 150 ticks, the event is raised;
          // nothing stored also raises it, and a non-numeric value is logged by the catch.
          if (!string.IsNullOrWhiteSpace(global) && dateTime.Ticks <= Convert.ToInt64(global))
            return;
          this._applicationBase.EVENTS.RaiseMissedVoicemessagesAvailable(true);
        }
        catch (Exception ex)
        {
          VoicemessageHandler.log.Error("Error detecting new voicemessages", ex);
        }
      })).ConfigureAwait(false);
    }
  }
}
