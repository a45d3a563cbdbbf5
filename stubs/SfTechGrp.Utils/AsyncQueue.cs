// Stand-in for SfTechGrp.Utils (the vendor's utility library): only its work queue AsyncQueue, which 008's Telephony and RESTWebservice derive from.
using System;
using System.Threading.Channels;
using System.Threading.Tasks;
using NLog;

namespace SfTechGrp.Utils.Utils
{
    /// <summary>
    /// A work queue: items handed to Enqueue are passed one at a time, in order, to
    /// HandleQueuedObjectAsync, once BeginQueueing has started the worker. An exception from one
    /// item is logged and the next item follows. Dispose ends the worker after the items already
    /// queued.
    /// </summary>
    public abstract class AsyncQueue<T> : IDisposable
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        private readonly Channel<T> _channel = Channel.CreateUnbounded<T>(new UnboundedChannelOptions { SingleReader = true });
        private Task _worker;
        private bool _disposed;

        protected abstract Task HandleQueuedObjectAsync(T queuedObject);

        protected void BeginQueueing()
        {
            _worker ??= Task.Run(ProcessQueueAsync);
        }

        /// <summary>
        /// False when the queue has been disposed.
        /// </summary>
        public bool Enqueue(T queuedObject)
        {
            return _channel.Writer.TryWrite(queuedObject);
        }

        private async Task ProcessQueueAsync()
        {
            while (await _channel.Reader.WaitToReadAsync().ConfigureAwait(false))
            {
                while (_channel.Reader.TryRead(out T queuedObject))
                {
                    try
                    {
                        await HandleQueuedObjectAsync(queuedObject).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, "queued item failed");
                    }
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
                _channel.Writer.TryComplete();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
