/*
 * Listens on a loopback TCP port and passes each received message to a callback as an id and a
 * payload. Start stores the callback and runs StartInternal on a BackgroundWorker. StartInternal
 * picks a free port, writes it to the registry under this server's name, and then loops, issuing
 * one BeginAccept at a time and waiting on allDone. AcceptCallback releases that wait and starts
 * reading; ReceiveCallback gathers 256-byte chunks until "<EOF>" appears, then splits off the id
 * and calls back. Stop closes the listener and writes port 0.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.ComponentModel;
using Microsoft.Win32;
using FenviVex;

namespace WinClient.Service.IPC
{
    public class SocketServer
    {
        // Thread signal.
        private static ManualResetEvent allDone = new ManualResetEvent(false);
        
        public delegate void DataReceivedCallback(String id, String data);
        /// <summary>
        /// Set by Start before the worker begins; while it is null, messages are read but dropped.
        /// </summary>
        private DataReceivedCallback _callback;
        private Socket _listener;
        private bool _isStopping;
        private string _name;

        public SocketServer(string name)
        {
            _name = name;
        }

        public void Start(DataReceivedCallback callback)
        {
            TfUtils.Log("Starting socket server");
            _callback = callback;
            // The worker keeps the blocking accept loop off the caller's thread.
            var bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(
                delegate(object o, DoWorkEventArgs args)
                {
                    StartInternal();
                }
            );            
            bw.RunWorkerAsync();
        }

        public void Stop()
        {
            // Set before the listener is closed, so the accept callback raised by the close
            // returns early instead of reading.
            _isStopping = true;
            try
            {
                if (_listener != null)
                {
                    _listener.Close();
                    _listener.Dispose();
                }
            }
            catch { }
            // Port 0 makes a SocketClient reading this name log that no port was found and send
            // nothing.
            TfUtils.SetRegistryValue(@"Software\" + Globals.TfAddIn.Config.GetValue("companyNameShort") + "\\" + Globals.TfAddIn.Config.GetValue("productName") + "\\NET", _name, 0);
        }

        /// <summary>
        /// Each start takes a new free port and publishes it before StartInternal binds it.
        /// </summary>
        private int GetPort()
        {
            var port = TfUtils.GetFreeTcpPort();
            TfUtils.SetRegistryValue(@"Software\" + Globals.TfAddIn.Config.GetValue("companyNameShort") + "\\" + Globals.TfAddIn.Config.GetValue("productName") + "\\NET", _name, port);
            return port;
        }

        private void StartInternal()
        {
            try
            {
                TfUtils.Log("Create listener");
                var port = GetPort();
                IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Loopback, port);
                
                _listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                _listener.Bind(localEndPoint);
                TfUtils.Log("Listen on port " + Convert.ToString(port));
                _listener.Listen(1);
                    
                // Each pass blocks until AcceptCallback sets allDone, so accepts happen one at a
                // time; _isStopping is checked only after a wake-up.
                do
                {
                    // Set the event to nonsignaled state.
                    allDone.Reset();

                    // Start an asynchronous socket to listen for connections.
                    _listener.BeginAccept(new AsyncCallback(AcceptCallback), _listener);

                    // Wait until a connection is made before continuing.
                    allDone.WaitOne();
                }
                while (!_isStopping);
            }
            catch (Exception ex)
            {
                // Failures in bind, listen or accept end the worker after logging, and the port
                // written by GetPort stays in the registry until Stop.
                TfUtils.Log(ex.Message);
            }
        }

        /// <summary>
        /// allDone is set first, so the loop can post the next accept while this connection is
        /// still being read.
        /// </summary>
        public  void AcceptCallback(IAsyncResult ar)
        {
            // Signal the main thread to continue.
            allDone.Set();

            if (_isStopping)
                return;

            try
            {
                // Get the socket that handles the client request.
                var obj = ar.AsyncState;
                if (obj != null )
                {
                    Socket listener = (Socket)obj;

                    Socket handler = listener.EndAccept(ar);

                    // Create the state object.
                    StateObject state = new StateObject();
                    state.workSocket = handler;
                    handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                        new AsyncCallback(ReceiveCallback), state);
                }
            }
            catch (Exception ex)
            {
                TfUtils.Log(ex.Message);
            }
        }

        /// <summary>
        /// Each connection carries one message framed as "id:payload&lt;EOF&gt;", and the
        /// connection is closed after that message.
        /// </summary>
        public void ReceiveCallback(IAsyncResult ar)
        {
            String id = String.Empty;
            String content = String.Empty;

            // Retrieve the state object and the handler socket
            // from the asynchronous state object.
            StateObject state = (StateObject)ar.AsyncState;
            if (state == null)
            {
                TfUtils.Log("state == null");
                return;
            }
            try
            {
                Socket handler = state.workSocket;

                // Read data from the client socket. 
                int bytesRead = handler.EndReceive(ar);

                if (bytesRead > 0)
                {
                    // There  might be more data, so store the data received so far.
                    state.sb.Append(Encoding.UTF8.GetString(state.buffer, 0, bytesRead));

                    // Check for end-of-file tag. If it is not there, read 
                    // more data.
                    content = state.sb.ToString();
                    // The marker may appear anywhere in the text gathered so far; once it is
                    // found, nothing more is read from this connection.
                    if (content.IndexOf("<EOF>") > -1)
                    {
                        int colonIndex = content.IndexOf(":");
                        // Without a colon, the message is dropped and the connection is closed
                        // without a callback.
                        if (colonIndex != -1)
                        {
                            id = content.Substring(0, colonIndex);
                            // The id ends at the first colon, so colons in the payload are kept;
                            // the length drops the colon and the five marker characters. For
                            // "7:abc<EOF>", length 10 with the colon at 1 gives start 2 and length
                            // 10 - 1 - 6 = 3, which yields "abc".
                            content = content.Substring(content.IndexOf(":") + 1, content.Length - colonIndex - 6);

                            if (_callback != null)
                                _callback(id, content);
                        }
                        handler.Close();
                    }
                    else
                    {
                        // Not all data received. Get more.
                        handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                        new AsyncCallback(ReceiveCallback), state);
                    }
                }
                else
                {
                    // Zero bytes means the peer closed before sending the marker, and the partial
                    // text is discarded.
                    handler.Close();
                }
            }
            catch (Exception ex)
            {
                TfUtils.Log(ex.Message);
                // Any failure, including one thrown by the callback, closes this connection after
                // logging.
                if (state.workSocket != null) { state.workSocket.Close(); }
            }
        }

        private void Send(Socket handler, String data)
        {
            // Convert the string data to byte data using UTF-8 encoding.
            byte[] byteData = Encoding.UTF8.GetBytes(data);

            // Begin sending the data to the remote device.
            handler.BeginSend(byteData, 0, byteData.Length, 0,
                new AsyncCallback(SendCallback), handler);
        }

        /// <summary>
        /// Completes the send and then shuts down and closes the socket, so each handler can be
        /// sent to only once.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                var obj = ar.AsyncState;
                if (obj == null)
                {
                    TfUtils.Log("socket == null");
                    return;
                }
                Socket handler = (Socket)obj;

                // Complete sending the data to the remote device.
                handler.EndSend(ar);
                handler.Shutdown(SocketShutdown.Both);
                handler.Close();
            }
            catch (Exception ex)
            {
                TfUtils.Log(ex.Message);
            }
        }
    }
}
