/*
 * Sends one message per TCP connection to a listener on the IPv4 loopback address. The port is
 * read from HKCU\Software\<path>\<name> on every send. The connect and send run asynchronously,
 * but SendMessage blocks on a ManualResetEvent after each step until the matching callback signals
 * it. The callback sets _isError when the step failed. A message travels as UTF-8 text in the form
 * "id:data<EOF>". Receive and ReceiveCallback can read a reply in 256-byte chunks until the peer
 * closes the connection.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace DatevWrapper.IPC
{
    public class SocketClient
    {
        private string _response;
        /// <summary>
        /// Written by callbacks on pool threads and read by SendMessage after the matching wait;
        /// cleared at the start of each send.
        /// </summary>
        private bool _isError;
        private string _name;
        private string _settingsRegistryPath;

        /// <summary>
        /// Manual-reset events stay signalled, so each must be reset before the operation it waits
        /// for, as SendMessage does.
        /// </summary>
        private ManualResetEvent connectDone = new ManualResetEvent(false);
        private ManualResetEvent sendDone = new ManualResetEvent(false);
        private ManualResetEvent receiveDone = new ManualResetEvent(false);

        public SocketClient(string settingsRegistryPath, string name)
        {
            _name = name;
            _settingsRegistryPath = settingsRegistryPath;
        }

        /// <summary>
        /// A missing value or registry error gives 0. A value that is not a DWORD makes the cast
        /// throw, which SendMessage's catch logs.
        /// </summary>
        private int GetPort()
        {
            return (int)(RegistryUtils.GetRegistryValue(Registry.CurrentUser, @"Software\" + _settingsRegistryPath, _name) ?? 0);
        }

        //==========================================================================
        public void SendMessage(string id, string data)
        {
            // The full payload is written to the log when logging is enabled.
            Utils.Log("SendMessage: " + data);
            try
            {
                _isError = false;
                // Both events are still signalled from the previous send and must be cleared
                // before waiting again.
                connectDone.Reset();
                sendDone.Reset();

                int port = GetPort();
                // Port 0 means no listener has registered; the message is dropped without retry.
                if (port == 0)
                {
                    Utils.Log("No listening communication port found");
                    return;
                }

                IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Loopback, port);
                Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                client.BeginConnect(remoteEndPoint, new AsyncCallback(ConnectCallback), client);
                // Blocks the caller until ConnectCallback signals, on success or failure, with no
                // timeout.
                connectDone.WaitOne();
                if (_isError)
                {
                    Utils.Log("Failed connecting");
                    return;
                }

                // Example frame: id "X" and data "[]" are sent as "X:[]<EOF>".
                Send(client, id + ":" + data + "<EOF>");
                sendDone.WaitOne();
                if (_isError)
                {
                    Utils.Log("Failed sending data");
                    return;
                }

                // Shutdown and close run only after a successful send.
                client.Shutdown(SocketShutdown.Both);
                client.Close();
            }
            catch (Exception ex)
            {
                // Every exception is logged and swallowed; callers never learn whether the message
                // arrived.
                Utils.Log(ex.Message);
            }
        }

        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                Socket client = (Socket)ar.AsyncState;
                client.EndConnect(ar);
            }
            catch (Exception ex)
            {
                Utils.Log(ex.Message);
                _isError = true;
            }
            // Signals after the try/catch so the waiting thread always wakes, including when
            // EndConnect throws.
            connectDone.Set();
        }

        private void Receive(Socket client)
        {
            try
            {
                StateObject state = new StateObject();
                state.workSocket = client;
                // Reads at most 256 bytes per call, so StateObject's buffer must hold at least
                // that many.
                client.BeginReceive(state.buffer, 0, 256, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception ex)
            {
                Utils.Log(ex.Message);
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.workSocket;

                int bytesRead = client.EndReceive(ar);
                // A read of zero bytes means the peer closed the connection, which ends the read
                // loop.
                if (bytesRead > 0)
                {
                    // Each chunk is decoded from UTF-8 separately and appended to the builder.
                    state.sb.Append(Encoding.UTF8.GetString(state.buffer, 0, bytesRead));
                    client.BeginReceive(state.buffer, 0, 256, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
                }
                else
                {
                    // A reply of one character or less leaves _response unchanged.
                    if (state.sb.Length > 1)
                    {
                        _response = state.sb.ToString();
                    }
                    receiveDone.Set();
                }
            }
            catch (Exception ex)
            {
                Utils.Log(ex.Message);
                _isError = true;
                receiveDone.Set();
            }
        }

        private void Send(Socket client, string data)
        {
            byte[] byteData = Encoding.UTF8.GetBytes(data);
            // The callback completes the send; SendMessage waits on sendDone for it.
            client.BeginSend(byteData, 0, byteData.Length, SocketFlags.None, new AsyncCallback(SendCallback), client);
        }

        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                Socket client = (Socket)ar.AsyncState;
                client.EndSend(ar);
            }
            catch (Exception ex)
            {
                Utils.Log(ex.Message);
                _isError = true;
            }
            // Signalled in every case so SendMessage can check _isError and continue.
            sendDone.Set();
        }
    }
}
