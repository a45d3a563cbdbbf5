/*
 * Adapts IProgress<float> reports to one registered callback, pairing each progress value with the
 * most recently set file size.
 */
using System;

namespace QUAROZO.Domain.Services.AutoUpdate
{
    class AutoUpdateProgress : IProgress<float>
    {
        public long Filesize { set; get; }

        private Action<float, long> _notifyUpdateDownloadProgress;

        public void SetDownloadProgressReceiver(Action<float, long> notifyUpdateDownloadProgress)
        {
            _notifyUpdateDownloadProgress = notifyUpdateDownloadProgress;
        }

        public void Report(float progress)
        {
            _notifyUpdateDownloadProgress?.Invoke(progress, Filesize);
        }
    }
}
