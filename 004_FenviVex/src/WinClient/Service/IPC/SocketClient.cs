using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using FenviVex;

namespace WinClient.Service.IPC
{
    // State object for receiving data from remote device.
    public class StateObject
    {
        // Client socket.
        public Socket workSocket = null;
        // Size of receive buffer.
        public const int BufferSize = 256;
        // Receive buffer.
        public byte[] buffer = new byte[BufferSize];
        // Received data string.
        public StringBuilder sb = new StringBuilder();
    }

    /// <summary>
    /// Sends one message per call over a new loopback TCP connection. The port comes from the
    /// registry value named by _name, which the listening process publishes. SendMessage blocks the
    /// caller until the connect and send callbacks signal.
    /// </summary>
    public class SocketClient
    {
        private string _response = null;
        private bool _isError = false;

        // ManualResetEvent instances signal completion.
        private ManualResetEvent connectDone = new ManualResetEvent(false);
        private ManualResetEvent sendDone = new ManualResetEvent(false);
        private ManualResetEvent receiveDone = new ManualResetEvent(false);
        private string _name;

        public SocketClient(string name)
        {
            _name = name;
        }

        /// <summary>
        /// A missing value gives 0, which SendMessage treats as "no listener". The (int) cast
        /// expects a DWORD value.
        /// </summary>
        private int GetPort()
        {
            var value = TfUtils.GetRegistryValue(Registry.CurrentUser, @"Software\" + Globals.TfAddIn.Config.GetValue("companyNameShort") + "\\" + Globals.TfAddIn.Config.GetValue("productName") + "\\NET", _name);
            return value == null ? 0 : (int)value;
        }

        public void SendMessage(string id, string data)
        {
            TfUtils.Log("SendMessage: " + data);
            try
            {
                // The flag and events are reset on every call because one instance is reused for
                // every send. Without the reset, a Set left over from the previous message would
                // let WaitOne return before this connect finishes.
                _isError = false;
                connectDone.Reset();
                sendDone.Reset();

                var port = GetPort();
                if (port == 0)
                {
                    TfUtils.Log("No listening communication port found");
                    return;
                }
            
                IPEndPoint remoteEP = new IPEndPoint(IPAddress.Loopback, port);
                Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                client.BeginConnect( remoteEP, new AsyncCallback(ConnectCallback), client);

                // ConnectCallback sets this event on success and on failure, so the wait always
                // returns. _isError tells which one happened.
                connectDone.WaitOne();
                if (_isError)
                {
                    TfUtils.Log("Failed connecting");
                    return;
                }

                // Wire format is "id:data<EOF>". For example, "X" and "{}" become "X:{}<EOF>". The
                // receiver splits on the first colon, so an id must not contain one.
                Send(client, id + ":" + data + "<EOF>");
                sendDone.WaitOne();
                if (_isError)
                {
                    TfUtils.Log("Failed sending data");
                    return;
                }

                // No reply is read. The connection is closed as soon as the send completes.
                client.Shutdown(SocketShutdown.Both);
                client.Close();
            }
            catch (Exception ex)
            {
                TfUtils.Log(ex.Message);
            }
        }

        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket client = (Socket)ar.AsyncState;

                // Complete the connection.
                client.EndConnect(ar);

                // Signal that the connection has been made.
                connectDone.Set();
            }
            catch (Exception ex)
            {
                // The flag is set before the event, so the thread woken in SendMessage already
                // sees it.
                TfUtils.Log(ex.Message);
                _isError = true;
                connectDone.Set();
            }
        }

        private void Receive(Socket client)
        {
            try
            {
                // Create the state object.
                StateObject state = new StateObject();
                state.workSocket = client;

                // Begin receiving the data from the remote device.
                client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                    new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception ex)
            {
                TfUtils.Log(ex.Message);
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the state object and the client socket 
                // from the asynchronous state object.
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.workSocket;

                // Read data from the remote device.
                int bytesRead = client.EndReceive(ar);

                // Zero bytes means the remote side closed the connection.
                if (bytesRead > 0)
                {
                    // There might be more data, so store the data received so far.
                    state.sb.Append(Encoding.UTF8.GetString(state.buffer, 0, bytesRead));

                    // Get the rest of the data.
                    client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                        new AsyncCallback(ReceiveCallback), state);
                }
                else
                {
                    // All the data has arrived; put it in response.
                    if (state.sb.Length > 1)
                    {
                        _response = state.sb.ToString();
                    }
                    // Signal that all bytes have been received.
                    receiveDone.Set();
                }
            }
            catch (Exception ex)
            {
                TfUtils.Log(ex.Message);
                _isError = true;
                receiveDone.Set();
            }
        }

        /// <summary>
        /// The byte count sent is the UTF-8 length, which can exceed the character count.
        /// </summary>
        private void Send(Socket client, String data)
        {
            // Convert the string data to byte data using UTF-8 encoding.
            byte[] byteData = Encoding.UTF8.GetBytes(data);

            // Begin sending the data to the remote device.
            client.BeginSend(byteData, 0, byteData.Length, 0,
                new AsyncCallback(SendCallback), client);
        }

        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket client = (Socket)ar.AsyncState;

                // Complete sending the data to the remote device.
                client.EndSend(ar);

                // Signal that all bytes have been sent.
                sendDone.Set();
            }
            catch (Exception ex)
            {
                TfUtils.Log(ex.Message);
                _isError = true;
                sendDone.Set();
            }
        }
    }
}
