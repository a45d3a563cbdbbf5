using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using FenviVex;

namespace OutlookHost
{
    /// <summary>
    /// Does the client's part of the IPC: listens on a free loopback port, publishes it as the
    /// DWORD outlookClientPort under the client's registry path, and collects each "id:json"
    /// message the add-in sends.
    /// </summary>
    public class ClientListener : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public BlockingCollection<string> Messages { get; } = new BlockingCollection<string>();

        public static string RegistryPath => @"Software\" + Globals.TfAddIn.Config.GetValue("companyNameShort") + "\\" + Globals.TfAddIn.Config.GetValue("productName") + "\\NET";

        public ClientListener()
        {
            _listener.Start();
            TfUtils.SetRegistryValue(RegistryPath, "outlookClientPort", ((IPEndPoint)_listener.LocalEndpoint).Port);
            new Thread(Run) { IsBackground = true }.Start();
        }

        private void Run()
        {
            try
            {
                while (true)
                {
                    using (var client = _listener.AcceptTcpClient())
                    {
                        var text = new StreamReader(client.GetStream(), Encoding.UTF8).ReadToEnd();
                        Messages.Add(text.Replace("<EOF>", ""));
                    }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            _listener.Stop();
            TfUtils.SetRegistryValue(RegistryPath, "outlookClientPort", 0);
        }
    }
}
