/*
 * Serves HTTP requests on one URI prefix by passing each request to a caller-supplied function and
 * sending back the bytes it returns as an application/octet-stream body. The constructor checks
 * its inputs and starts the listener, so requests can arrive before Run is called. Run puts a loop
 * on a pool thread that blocks in GetContext and hands each context to another pool thread. Stop
 * stops and closes the listener, which ends the loop: IsListening turns false, and a blocked
 * GetContext throws, which the outer catch absorbs.
 */
using System;
using System.Net;
using System.Threading;

namespace WinClient.Business
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Exception Handling", "S1163:Exceptions should not be thrown in finally blocks", Justification = "Required for operation, should not create false negatives in edge cases")]

    internal class MediaServer
    {
        private readonly Func<HttpListenerRequest, byte[]> _responderMethod;
        private readonly HttpListener _listener = new HttpListener();

        public MediaServer(Func<HttpListenerRequest, byte[]> method, string prefix)
        {
            if (!HttpListener.IsSupported)
                throw new NotSupportedException(
                    "Needs Windows XP SP2, Server 2003 or later.");

            // URI prefixes are required, for example 
            // "http://127.0.0.1:8080/index/".
            if (prefix == null)
                throw new ArgumentException(nameof(prefix));

            if (method == null)
                throw new ArgumentException(nameof(method));

            _listener.Prefixes.Add(prefix);
            _responderMethod = method;
            _listener.Start();
        }

        public void Run()
        {
            ThreadPool.QueueUserWorkItem((o) =>
            {
                try
                {
                    while (_listener.IsListening)
                    {
                        // GetContext runs on the accept thread before the work item is queued, so
                        // each request is handled on its own pool thread while the loop waits for
                        // the next one.
                        ThreadPool.QueueUserWorkItem((c) =>
                        {
                            var ctx = c as HttpListenerContext;
                            try
                            {
                                var rstr = _responderMethod(ctx.Request);
                                // The length is set before the first Write, which HttpListener
                                // needs for a fixed-length body; an empty array gives a
                                // zero-length response.
                                ctx.Response.ContentLength64 = rstr.Length;
                                ctx.Response.ContentType = "application/octet-stream";
                                ctx.Response.OutputStream.Write(rstr, 0, rstr.Length);
                            }
                            catch
                            {
                                return;
                            }
                            finally
                            {
                                // Closing the output stream sends the response, and this runs even
                                // when the responder throws; any error from the close itself is
                                // discarded.
                                try { ctx.Response.OutputStream.Close(); }
                                catch { }
                            }
                        }, _listener.GetContext());
                    }
                }
                catch { }
            });
        }

        public void Stop()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
