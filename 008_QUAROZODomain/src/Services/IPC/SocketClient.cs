/*
 * Sends one text message to a local listener over TCP on the loopback address. The port is read
 * from a registry value under the client path named after this instance, which the matching
 * SocketServer writes. SendMessage runs the asynchronous connect and send as blocking steps: it
 * resets a ManualResetEvent, starts the operation, and waits until the callback sets the event.
 * The callbacks report failure through the shared _isError flag. Each message is framed as the id,
 * a colon, the data and an <EOF> marker.
 */
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;

using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace QUAROZO.Domain.Services.IPC
{
    public class SocketClient
    {
        private static readonly Logging.LoggerService log = Logging.LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        //signals for async operations
        private ManualResetEvent connectDone = new ManualResetEvent(false);
        /// <summary>
        /// Each event is reset before its operation and set by its callback after both success and
        /// failure, so a failed connect or send still releases the waiting thread.
        /// </summary>
        private ManualResetEvent sendDone = new ManualResetEvent(false);
        private ManualResetEvent receiveDone = new ManualResetEvent(false);

        private string _response;
        /// <summary>
        /// Set by the callbacks, read by SendMessage, and cleared at the start of each send. The
        /// flag and the events are per instance, so concurrent SendMessage calls on one instance
        /// would share them.
        /// </summary>
        private bool _isError;
        private string _name;

        public SocketClient(string name)
        {
            _name = name;
        }

        private int GetPort()
        {
            // A missing value becomes 0 through the null-coalescing operator. SocketServer.Stop
            // also writes 0, so 0 means no listener is registered.
            return (int?)QUAROZO.Utilities.RegistryUtils.GetRegistryValue(Microsoft.Win32.Registry.CurrentUser, QUAROZO.Domain.Utilities.Constants.RegistryPathClient, _name) ?? 0;
        }

        public void SendMessage(string id, string data)
        {
            try
            {
                _isError = false;
                connectDone.Reset();
                sendDone.Reset();

                int port = GetPort();
                // With no registered port the message is dropped, leaving only a level-1 debug
                // entry.
                if (port == 0)
                {
                    log.DebugEx(1, _name + ": No free port found");
                    return;
                }

                IPEndPoint endPoint = new IPEndPoint(IPAddress.Loopback, port);
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // connect to the remote endpoint
                socket.BeginConnect(endPoint, new AsyncCallback(ConnectCallback), socket);
                // Blocks with no timeout until ConnectCallback sets the event.
                connectDone.WaitOne();

                if (_isError)
                {
                    log.Error(_name + ": Failed connecting");
                    return;
                }

                // send data(synchronous)
                Send(socket, id + ":" + data + "<EOF>");
                // For id "7" and data "abc" the bytes sent are the UTF-8 form of "7:abc<EOF>". The
                // server splits the message at the first colon.
                sendDone.WaitOne();

                if (_isError)
                {
                    log.Error(_name + ": Failed sending data");
                    return;
                }

                //shutdown
                try
                {
                    socket.Shutdown(SocketShutdown.Both);
                    socket.Close();
                }
                catch
                {
                    //don't log this, either the other application is terminated or the user closes this connection as well
                }
            }
            catch (Exception e)
            {
                // Any other exception, such as a registry value that is not an int, is logged only
                // at debug level 1.
                log.DebugEx(1, _name, e);
            }
        }

        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                // Complete the connection.
                Socket client = (Socket)ar.AsyncState;

                // EndConnect throws if the connection failed. The catch records this in _isError
                // before the event is set.
                client.EndConnect(ar);
            }
            catch (Exception e)
            {
                log.DebugEx(1, _name + ": Unable connecting", e);
                _isError = true;
            }
            connectDone.Set();
        }

        private void Receive(Socket client)
        {
            try
            {
                // Create the state object
                StateObject state = new StateObject
                {
                    workSocket = client
                };

                // Begin receiving the data from the remote device
                client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception e)
            {
                log.Error(_name, e);
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the state object and the client socket
                // from the asynchronous state object
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.workSocket;

                // Read data from the remote device
                int bytesRead = client.EndReceive(ar);

                if (bytesRead > 0)
                {
                    // There might be more data, so store the data received so far
                    state.sb.Append(Encoding.UTF8.GetString(state.buffer, 0, bytesRead));

                    // Get the rest of the data
                    client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReceiveCallback), state);
                }
                else
                {
                    // All the data has arrived; put it in response
                    if (state.sb.Length > 1)
                        _response = state.sb.ToString();

                    // Signal that all bytes have been received
                    receiveDone.Set();
                }
            }
            catch (Exception e)
            {
                log.Error(_name, e);
                _isError = true;
                receiveDone.Set();
            }
        }

        private void Send(Socket client, string data)
        {
            byte[] byteData = Encoding.UTF8.GetBytes(data);

            // BeginSend returns at once. SendCallback completes the send and sets sendDone, which
            // SendMessage is waiting on.
            client.BeginSend(byteData, 0, byteData.Length, 0, new AsyncCallback(SendCallback), client);
        }

        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                Socket client = (Socket)ar.AsyncState;

                client.EndSend(ar);
            }
            catch (Exception e)
            {
                log.DebugEx(1, _name + ": Unable sending data", e);
                _isError = true;
            }

            sendDone.Set();
        }
    }
}
