/*
 * Extends HttpClient with a download that streams the response body through a fixed buffer into a
 * stream the caller supplies, rather than loading the whole body into memory. The destination is
 * written but never disposed here, so the caller owns it, and cancellation is passed to every
 * network and write step.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace QUAROZO.Domain.Utilities
{
    public static class HttpClientExtensions
    {
        /// <summary>
        /// Copies the answer to requestUri into destination; passes the content length on first
        /// (when the server sends one) and then reports the part done as a fraction 0..1.
        /// </summary>
        public static async Task DownloadAsync(this HttpClient client, string requestUri, Stream destination, Action<long> setContentLength, IProgress<float> progress, CancellationToken cancellationToken)
        {
            // ResponseHeadersRead returns as soon as the headers arrive, so the body can be read
            // piece by piece; disposing the response also closes the body stream.
            using (HttpResponseMessage response = await client.GetAsync(requestUri, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
            {
                // A non-success status throws before any byte reaches destination.
                response.EnsureSuccessStatusCode();
                long? length = response.Content.Headers.ContentLength;
                if (length.HasValue)
                {
                    setContentLength?.Invoke(length.Value);
                }

                using (Stream source = await response.Content.ReadAsStreamAsync(cancellationToken))
                {
                    // 81920 bytes, the same size Stream.CopyTo uses, stays below the 85000-byte
                    // large-object heap threshold.
                    var buffer = new byte[81920];
                    long done = 0;
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                    {
                        await destination.WriteAsync(buffer, 0, read, cancellationToken);
                        done += read;
                        // The comparison on the nullable is false for both a missing and a zero
                        // length, so no division by zero can happen. With 163840 bytes announced,
                        // the first full buffer reports 0.5.
                        if (length > 0)
                        {
                            progress?.Report((float)done / length.Value);
                        }
                    }
                }
            }
        }
    }
}
