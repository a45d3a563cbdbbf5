using QUAROZO.Domain.Models.IPC;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace QUAROZO.Domain.Services.IPC
{
    /// <summary>
    /// Listens on a free loopback port and hands each "id:data&lt;EOF&gt;" message to a callback,
    /// publishing the port in the registry so clients with the same name can find it.
    /// </summary>
    public class SocketServer
    {
        private static readonly Logging.LoggerService log = Logging.LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public delegate void DataReceivedCallback(string id, string data);
        private DataReceivedCallback _callback;

        /// <summary>
        /// Static, so all server instances in the process share one accept signal.
        /// </summary>
        private static ManualResetEvent allDone = new ManualResetEvent(false);
        private Socket _listener;
        private bool _isStopping = false;

        private string _name;

        public SocketServer(string name)
        {
            _name = name;
        }

        public void Start(DataReceivedCallback callback)
        {
            _callback = callback;

            // The accept loop runs on a background worker so Start returns immediately.
            var worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += (o, e) =>
                {
                    StartInternal();
                };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Writes port 0 to the registry so clients stop connecting to a closed listener.
        /// </summary>
        public void Stop()
        {
            _isStopping = true;
            try
            {
                if (_listener != null)
                {
                    _listener.Close();
                    _listener.Dispose();
                }
            }
            catch
            {
            }
            QUAROZO.Utilities.RegistryUtils.SetRegistryValue(QUAROZO.Domain.Utilities.Constants.RegistryPathClient, _name, 0);
        }

        private int GetPort()
        {
            // The registry value is written before binding, so a client can read the port slightly
            // before it is listening.
            int port = Utils.GetFreeTcpPort();
            QUAROZO.Utilities.RegistryUtils.SetRegistryValue(QUAROZO.Domain.Utilities.Constants.RegistryPathClient, _name, port);
            return port;
        }

        private void StartInternal()
        {
            try
            {
                // Establish the local endpoint for the socket.
                IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Loopback, GetPort());

                // Create a TCP/IP socket
                _listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // Bind the socket to the local endpoint and listen for incoming connections
                _listener.Bind(localEndPoint);
                // Backlog of one: only a single pending connection is queued.
                _listener.Listen(1);

                // Only one accept is outstanding at a time; the loop waits for it before starting
                // the next.
                do
                {
                    // Set the event to nonsignaled state.
                    allDone.Reset();

                    // Start an asynchronous socket to listen for connections
                    _listener.BeginAccept(new AsyncCallback(AcceptCallback), _listener);

                    // Wait until a connection is made before continuing
                    allDone.WaitOne();
                } while (!_isStopping);

            }
            catch (Exception e)
            {
                log.Error("", e);
            }
        }

        public void AcceptCallback(IAsyncResult ar)
        {
            // Signal the main thread to continue
            allDone.Set();

            // After Stop, closing the listener completes the pending accept; returning here avoids
            // EndAccept on a disposed socket.
            if (_isStopping)
                return;

            try
            {
                // Get the socket that handles the client request
                Socket? listener = (Socket?)ar.AsyncState;

                if (listener != null)
                {
                    Socket handler = listener.EndAccept(ar);

                    // Create the state object and begin to read from the handler
                    StateObject state = new StateObject
                    {
                        workSocket = handler
                    };
                    handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReceiveCallback), state);
                }
            }
            catch (Exception e)
            {
                log.Error("", e);
            }
        }

        public void ReceiveCallback(IAsyncResult ar)
        {
            string id = String.Empty;
            string data = String.Empty;
            // Retrieve the state object and the connection socket from the asynchronous state object
            StateObject state = (StateObject)ar.AsyncState;

            if (state == null)
            {
                log.Error("");
                return;
            }

            try
            {
                Socket handler = state.workSocket;

                // Read data from the client socket
                int bytesRead = handler.EndReceive(ar);

                if (bytesRead > 0)
                {
                    // There might be more data, so store the data received so far
                    state.sb.Append(Encoding.UTF8.GetString(state.buffer, 0, bytesRead));
                    data = state.sb.ToString();

                    // Reading continues until the end marker arrives; a message without a colon is
                    // dropped.
                    if (data.IndexOf("<EOF>") > -1)
                    {
                        int pos = data.IndexOf(":");
                        if (pos != -1)
                        {
                            id = data.Substring(0, pos);
                            // The length removes the id, the colon and the five-character end
                            // marker: "7:abc<EOF>" has length 10, pos 1, giving 10-1-6 = 3
                            // characters, "abc".
                            data = data.Substring(data.IndexOf(":") + 1, data.Length - pos - 6);

                            // The callback runs on the socket I/O thread.
                            if (_callback != null)
                                _callback(id, data);
                        }
                        handler.Close();
                    }
                    else
                    {
                        // Not all data received. Get more.
                        handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReceiveCallback), state);
                    }
                }
                else
                {
                    handler.Close();
                }

            }
            catch (Exception e)
            {
                log.Error("", e);
                if (state.workSocket != null) { state.workSocket.Close(); }
            }

        }

        private void Send(Socket handler, string data)
        {
            // Convert the string data to byte data using UTF8 encoding.
            byte[] byteData = Encoding.UTF8.GetBytes(data);

            // Begin sending the data to the remote device.
            handler.BeginSend(byteData, 0, byteData.Length, 0, new AsyncCallback(SendCallback), handler);
        }

        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket? handler = (Socket?)ar.AsyncState;

                if (handler == null)
                {
                    log.Error("");
                    return;
                }
                // Complete sending the data to the remote device.
                handler.EndSend(ar);
                handler.Shutdown(SocketShutdown.Both);
                handler.Close();

            }
            catch (Exception e)
            {
                log.Error("", e);
            }
        }
    }
}
