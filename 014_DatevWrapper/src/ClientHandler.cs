/*
 * Connects the program to a local client over TCP sockets. The constructor registers itself as the
 * static Instance and reads the installation path from HKLM. It then starts a SocketServer
 * listening under that path and creates a SocketClient for replies, and announces itself with a
 * ServiceRunningNotification. Incoming message IDs are dispatched to the AdressatenVerwaltung of
 * the controller, which sends its answers back through ClientPlug. Dispose stops the server.
 */
using System;
using System.Net.Sockets;
using System.Windows.Forms;
using DatevWrapper.IPC;
using Newtonsoft.Json;


namespace DatevWrapper
{
    public class ClientHandler : IDisposable
    {
        private SocketServer _clientSink;
        private string _whitelabelPath;
        private DatevSDDController _sdd;


        public SocketClient ClientPlug { get; set; }
        public static ClientHandler Instance;

        public ClientHandler(DatevSDDController sdd)
        {
            this._sdd = sdd;
            Utils.Log("Creating ClientHandler");

            // Set before the registry check, so Instance exists even when setup stops early;
            // ClientPlug then stays null and all later sends are skipped.
            ClientHandler.Instance = this;

            this._whitelabelPath = (string)RegistryUtils.GetRegistryValue(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\FenviVex", "LastInstalledWhitelabel");

            if (string.IsNullOrWhiteSpace(this._whitelabelPath))
            {
                Utils.Log("Unable detecting current whitelabel registry path under \"HKLM\\SOFTWARE\\WOW6432Node\\FenviVex\"");
                // Without the path, no socket server is started and no requests are ever received.
                return;
            }

            _clientSink = new SocketServer(this._whitelabelPath + "\\NET", "DatevWrapperPort");
            ClientPlug = new SocketClient(this._whitelabelPath + "\\NET", "DatevClientPort");

            // The server starts before the notification goes out, so requests triggered by it can
            // already be received.
            _clientSink.Start(DataReceivedCallback);

            ClientPlug?.SendMessage(DatevWrapper.IPC.Messages.ServiceRunningNotification.ID, String.Empty);
        }

        public void Dispose()
        {
            if (_clientSink != null)
            {
                _clientSink.Stop();
            }
        }


        /// <summary>
        /// Only the two request IDs are handled; the data argument is not used and other IDs are
        /// ignored.
        /// </summary>
        private void DataReceivedCallback(string id, string data)
        {
            if (id == DatevWrapper.IPC.Messages.RequestAdressaten.ID)
            {
                this._sdd.AdressatenVerwaltung?.GetAdressatenList();
            }
            else if (id == DatevWrapper.IPC.Messages.RequestInstitutionen.ID)
            {
                this._sdd.AdressatenVerwaltung?.GetInstitutionenList();
            }
        }

    }
}
