using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DatevWrapper.IPC
{
    /// <summary>
    /// Loopback TCP listener whose port is published in the registry under the given name so the
    /// other program can connect.
    /// </summary>
    public class SocketServer
    {
        public delegate void DataReceivedCallback(string id, string data);
        private DataReceivedCallback _callback;

        /// <summary>
        /// Static, so every instance shares one event; a second running server would wake this loop
        /// too.
        /// </summary>
        private static ManualResetEvent allDone = new ManualResetEvent(false);
        private Socket _listener;
        private bool _isStopping;

        private string _name;
        private string _settingsRegistryPath;

        public SocketServer(string settingsRegistryPath, string name)
        {
            _name = name;
            _settingsRegistryPath = settingsRegistryPath;
        }

        public void Start(DataReceivedCallback callback)
        {
            Utils.Log("Starting socket server");
            this._callback = callback;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, e) => { StartInternal(); };
            worker.RunWorkerAsync();
        }

        public void Stop()
        {
            // Set before closing so the callback fired by the close returns early instead of
            // logging an error.
            _isStopping = true;
            try
            {
                if (_listener != null) { _listener.Close(); _listener.Dispose(); }
            }
            catch
            {
                //nothing to do
            }
            // Zero in the registry tells the other program that no listener is running.
            RegistryUtils.SetRegistryValue($"Software\\{_settingsRegistryPath}", _name, 0);
        }

        private int GetPort()
        {
            // A new free port is chosen on every start and written before binding, so readers
            // always see the latest port.
            int port = Utils.GetFreeTcpPort();
            RegistryUtils.SetRegistryValue($"Software\\{_settingsRegistryPath}", _name, port);
            return port;
        }

        private void StartInternal()
        {
            // Establish the local endpoint for the socket.  
            try
            {
                Utils.Log("Create listener");
                var port = GetPort();
                IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Loopback, port);

                // Create a TCP/IP socket.  
                _listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Bind the socket to the local endpoint and listen for incoming connections.  
                _listener.Bind(localEndPoint);
                Utils.Log("Listen on port " + Convert.ToString(port));
                // Backlog of one: at most one connection may queue while the previous accept is
                // being handled.
                _listener.Listen(1);

                // One accept is outstanding at a time; the loop waits for each one to complete
                // before posting the next.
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
                Utils.Log(ex.Message);
            }
        }

        public void AcceptCallback(IAsyncResult ar)
        {
            // Signal the main thread to continue.  
            allDone.Set();
            // On stop, closing the listener completes the pending accept; this returns before
            // EndAccept would throw on the closed socket.
            if (_isStopping) { return; }

            try
            {
                // Get the socket that handles the client request.  
                Socket listener = (Socket)ar.AsyncState;
                if (listener == null) { return; }
                Socket handler = listener.EndAccept(ar);

                // Create the state object.  
                StateObject state = new StateObject();
                state.workSocket = handler;
                handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None,
                    new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception ex)
            {
                Utils.Log(ex.Message);
            }

        }

        public void ReceiveCallback(IAsyncResult ar)
        {
            // Retrieve the state object and the handler socket  
            // from the asynchronous state object.  
            string content = string.Empty;
            string id = string.Empty;
            StateObject state = (StateObject)ar.AsyncState;
            if (state == null) { Utils.Log("state == null"); return; }
            try
            {
                Socket handler = state.workSocket;

                // Read data from the client socket.
                int bytesRead = handler.EndReceive(ar);

                // Zero bytes means the peer closed the connection; nothing is delivered and no
                // further read is posted.
                if (bytesRead > 0)
                {
                    // There  might be more data, so store the data received so far.  
                    state.sb.Append(Encoding.UTF8.GetString(
                        state.buffer, 0, bytesRead));
                    
                    content = state.sb.ToString();
                    // The marker is searched in all text received so far, so a marker split across
                    // two 256-byte reads is still found.
                    if (content.IndexOf("<EOF>") > -1)
                    {
                        // The id ends at the first colon, so an id must not contain one. A message
                        // with no colon is dropped without a callback.
                        int idCutIndex = content.IndexOf(":");
                        if (idCutIndex != -1)
                        {
                            id = content.Substring(0, idCutIndex);
                            // Skips the id and its colon and drops the last five characters, the
                            // length of "<EOF>". For "A:xy<EOF>" the colon is at 1, so the length
                            // is 9-1-6=2 and the payload is "xy". Anything after the marker shifts
                            // this cut.
                            content = content.Substring(content.IndexOf(":") + 1, content.Length - idCutIndex - 6);
                            if (_callback != null)
                            {
                                _callback.Invoke(id, content);
                            }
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
                    handler.Close();
                }
            }
            catch (Exception ex)
            {
                Utils.Log(ex.Message);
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

        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.  
                Socket handler = (Socket)ar.AsyncState;
                if (handler == null) { Utils.Log("socket == null"); return; }
                // Complete sending the data to the remote device.  
                handler.EndSend(ar);
                // Send closes the connection after one reply.
                handler.Shutdown(SocketShutdown.Both);
                handler.Close();

            }
            catch (Exception ex)
            {
                Utils.Log(ex.Message);
            }
        }
    }


    public class StateObject
    {
        // Client  socket.  
        public Socket workSocket = null;
        // Size of receive buffer.  
        public const int BufferSize = 256;
        // Receive buffer.  
        public byte[] buffer = new byte[BufferSize];
        // Received data string.  
        public StringBuilder sb = new StringBuilder();
    }
}
