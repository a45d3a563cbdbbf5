/*
 * Checks a REST web service for a newer client release and downloads it into the updates folder. A
 * check sends the Windows version and the configured client version, skips server editions, and
 * keeps the result only when its ClientVersion is numerically higher than the configured one; the
 * bool overload raises an update-available event instead of returning it. A download streams into
 * a local file while a shared progress object passes progress and file size to the receiver
 * registered beforehand, and an event carrying the file path is raised on success.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;

using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;

namespace QUAROZO.Domain.Services.AutoUpdate
{
    public class AutoUpdateService
    {
        #region Setup

        private readonly ApplicationBaseX _applicationBase;
        /// <summary>
        /// One progress relay shared by all downloads of this instance; SetFileSize writes its
        /// size, and RegisterForDownloadProgressNotification sets its receiver.
        /// </summary>
        private readonly AutoUpdateProgress _progress;

        public AutoUpdateService()
        {
            _applicationBase = ApplicationBaseX.Instance();
            _progress = new AutoUpdateProgress();
        }

        public void RegisterForDownloadProgressNotification(Action<float, long> notifyUpdateDownloadProgress)
        {
            _progress.SetDownloadProgressReceiver(notifyUpdateDownloadProgress);
        }

        public async Task CheckingForUpdatesAsync(bool checking)
        {
            if (checking)
            {
                AutoUpdateInfo updateInfo = await CheckForUpdatesAsync();
                if (updateInfo != null && IsUpdatePossible(_applicationBase.CONFIG.Version, updateInfo.ClientVersion))
                {
                    _applicationBase.EVENTS.RaiseUpdateAvailable(updateInfo);
                }
            }
        }

        public async Task<AutoUpdateInfo> CheckingForUpdatesAsync()
        {
            AutoUpdateInfo updateInfo = await CheckForUpdatesAsync();
            if (updateInfo != null && IsUpdatePossible(_applicationBase.CONFIG.Version, updateInfo.ClientVersion))
            {
                return updateInfo;
            }
            return null;
        }

        private async Task<AutoUpdateInfo> CheckForUpdatesAsync()
        {
            return await Task.Run(async () =>
            {
                OsVersion version = SystemInfo.GetVersion();
                // Server editions are never offered updates, so no web request is made for them.
                if (version.IsServer)
                {
                    return null;
                }

                try
                {
                    // The OS version is sent as Major.Minor and Build.UpdateBuildRevision; a null
                    // task from the service becomes a null result. Only NotSupportedException is
                    // caught here, and any other exception reaches the caller.
                    return await (RESTWebservice.Instance().GetClientUpdateInfoAsync("Windows",
                        Convert.ToString(version.Major) + "." + Convert.ToString(version.Minor),
                        Convert.ToString(version.Build) + "." + Convert.ToString(version.UpdateBuildRevision),
                        _applicationBase.CONFIG.Version, false, _applicationBase.ApplicationShutdowncancellationToken) ?? Task.FromResult<AutoUpdateInfo>(null));
                }
                catch (NotSupportedException e)
                {
                    log.Warn(e.Message);
                    return null;
                }
            });
        }

        /// <summary>
        /// Parses both strings as System.Version, which throws on malformed or null input, and
        /// compares them component by component: 1.2.3 against 1.10.0 gives true because 2 &lt; 10,
        /// while equal versions give false.
        /// </summary>
        public bool IsUpdatePossible(string currentVersion, string updateVersion)
        {
            Version current = new Version(currentVersion);
            Version update = new Version(updateVersion);

            var t = (current.CompareTo(update)) < 0;

            return t;
        }

        #endregion Setup

        #region Background_Update

        public async Task DownloadUpdateAsync(string downloadUri, CancellationToken cancellationToken)
        {
            string filepath = string.Empty;
            if (downloadUri.Substring(0, 4) != "http")
            {
                downloadUri = "https://" + downloadUri;
            }

            try
            {
                Uri uri = new Uri(downloadUri);
                // The local file keeps the last URI segment as its name, for example setup.msi
                // under Constants.UpdatesPath.
                filepath = Constants.UpdatesPath + "\\" + Path.GetFileName(uri.LocalPath);
                log.Info("Download update to " + filepath);
            }
            catch (ArgumentException)
            {
                log.Error("Cannot extract filename from download URI: " + downloadUri);
                return;
            }
            catch (UriFormatException)
            {
                log.Error("Wrong download URI: " + downloadUri);
                return;
            }

            // A leftover file of the same name from an earlier download is removed first.
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }

            log.Info($"Start downloading update: {downloadUri}");
            using (HttpClient http = new HttpClient())
            {
                try
                {
                    await Task.Run(async () =>
                    {
                        using (HttpClient client = new HttpClient())
                        {
                            client.Timeout = TimeSpan.FromMinutes(5);
                            using (var file = new FileStream(filepath, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                // SetFileSize and _progress are passed along, so progress reports
                                // carry the file size.
                                await client.DownloadAsync(downloadUri, file, SetFileSize, _progress, cancellationToken);
                            }
                        }
                    });
                }
                catch (System.Exception e)
                {
                    // Any download failure is logged and ends the method without raising the
                    // finished event.
                    log.Error("Error downloading update: " + downloadUri, e);
                    return;
                }
            }

            // Reached only after the download completes; receivers get the local path of the file.
            _applicationBase.EVENTS.RaiseUpdateDownloadFinished(filepath);
        }

        public void SetFileSize(long size)
        {
            _progress.Filesize = size;
        }
        #endregion


        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
