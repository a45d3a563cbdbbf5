/*
 * Copies one stream into another asynchronously through a buffer of caller-chosen size. It reports
 * the running byte total after each write and passes the cancellation token to every read and
 * write.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace QUAROZO.Domain.Utilities
{
    public static class StreamExtensions
    {
        public static async Task CopyToAsync(this Stream source, Stream destination, int bufferSize, IProgress<long> progress = null,  CancellationToken cancellationToken = default(CancellationToken))
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (!source.CanRead)
            {
                throw new ArgumentException("Has to be readable", nameof(source));
            }

            if (destination == null)
            {
                throw new ArgumentNullException(nameof(destination));
            }

            if (!destination.CanWrite)
            {
                throw new ArgumentException("Has to be writable", nameof(destination));
            }

            // Zero passes this check; the buffer is then empty, a zero-byte read may return 0, and
            // the loop can end with nothing copied.
            if (bufferSize < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(bufferSize));
            }

            byte[] buffer = new byte[bufferSize];
            long totalBytesRead = 0;
            int bytesRead;

            // The loop ends when a read returns 0 at the end of the source; ConfigureAwait(false)
            // keeps continuations off any captured context.
            while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) != 0)
            {
                await destination.WriteAsync(buffer, 0, bytesRead, cancellationToken).ConfigureAwait(false);
                totalBytesRead += bytesRead;
                // Progress receives the cumulative count, not the chunk size. Copying 10000 bytes
                // with a 4096-byte buffer typically reports 4096, 8192 and 10000.
                progress?.Report(totalBytesRead);
            }
        }
    }
}
