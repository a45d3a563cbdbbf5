/*
 * Tests the wrapper's ClientHandler end to end over loopback TCP, as the client would use it. Ask
 * writes the XML below to a temporary file named through DATEV_SDD_DATA_FILE, publishes a
 * listening port in the registry under a fresh whitelabel name, and starts the handler. It then
 * waits for the running notice, sends one request and parses the JSON reply into "Id Name
 * Number..." lines. Each message is "Id:payload<EOF>" on a connection of its own: Receive takes
 * one, Send delivers one. The last test calls the number formatting directly.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using DatevWrapper;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests
{
    public class DatevWrapperTests
    {
        /// <summary>
        /// The contacts appear K2 before K1, while the expected reply lists K1 first. Only the
        /// Medium 1 entries show up among the expected numbers; the Medium 2 entry does not.
        /// </summary>
        private const string Data = @"<SddData>
  <Contract name=""Datev.Sdd.Contract.Browse.1.2"">
    <KontaktDetail ID=""K2""><Kontakt><Langname>Zeller Bau GmbH</Langname><Kommunikationen>
      <Kommunikation><Medium>1</Medium><Nummer>0711 123456</Nummer><Notiz>Zentrale</Notiz></Kommunikation>
      <Kommunikation><Medium>2</Medium><Nummer>info@zeller.example</Nummer></Kommunikation>
    </Kommunikationen></Kontakt></KontaktDetail>
    <KontaktDetail ID=""K1""><Kontakt><Langname>Albrecht, Anna</Langname><Kommunikationen>
      <Kommunikation><Medium>1</Medium><Nummer>(030) 98 76-54</Nummer></Kommunikation>
    </Kommunikationen></Kontakt></KontaktDetail>
  </Contract>
  <Contract name=""Datev.Inst.Contract.1.0"">
    <TELEFONIE ID=""I1""><Name>Finanzamt Stuttgart</Name><Kommunikationen>
      <Kommunikation><Medium>1</Medium><Nummer>0711 6673-0</Nummer></Kommunikation>
    </Kommunikationen></TELEFONIE>
  </Contract>
</SddData>";

        /// <summary>
        /// Plays the client: publishes its port, starts the wrapper's ClientHandler as Program does, waits for the
        /// running notice, sends the request and returns the contacts of the reply as "Id Name Number..." lines.
        /// </summary>
        private static string[] Ask(string requestId, string replyId)
        {
            // A GUID in the name keeps the registry paths and the data file apart between tests
            // and runs.
            var whitelabel = "DatevTest" + Guid.NewGuid().ToString("N");
            var dataFile = Path.Combine(Path.GetTempPath(), whitelabel + ".xml");
            File.WriteAllText(dataFile, Data);
            Environment.SetEnvironmentVariable("DATEV_SDD_DATA_FILE", dataFile);
            // Port 0 lets the system choose a free port. The wrapper learns it from
            // DatevClientPort below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Writing under HKEY_LOCAL_MACHINE needs administrator rights. The flag lets cleanup
            // delete the whole key only if this test created it.
            var fenviVexExisted = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\FenviVex") != null;
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\FenviVex")) key.SetValue("LastInstalledWhitelabel", whitelabel);
            using (var key = Registry.CurrentUser.CreateSubKey($@"Software\{whitelabel}\NET")) key.SetValue("DatevClientPort", ((IPEndPoint)listener.LocalEndpoint).Port);
            // The handler is created only after both registry values and the data file exist.
            var handler = new ClientHandler(new DatevSDDController());
            try
            {
                // The first connection carries only the running notice, with an empty payload.
                Assert.Equal("ServiceRunningNotification:<EOF>", Receive(listener));
                Send(whitelabel, requestId + ":<EOF>");
                var reply = Receive(listener);
                Assert.StartsWith(replyId + ":", reply);
                // The substring drops "replyId:" in front and the 5 characters of "<EOF>" at the
                // end. For "Institutionen" it starts at 14 and is the reply's length minus 19.
                // Each contact becomes its Id, its Name and every Telefonnummer, joined by spaces.
                return JArray.Parse(reply.Substring(replyId.Length + 1, reply.Length - replyId.Length - 6))
                    .Select(c => string.Join(" ", new[] { (string)c["Id"], (string)c["Name"] }.Concat(c["Numbers"].Select(n => (string)n["Telefonnummer"]))))
                    .ToArray();
            }
            finally
            {
                handler.Dispose();
                listener.Stop();
                // The false argument means no exception is thrown when the key is already gone.
                Registry.CurrentUser.DeleteSubKeyTree($@"Software\{whitelabel}", false);
                if (fenviVexExisted)
                {
                    using var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\FenviVex");
                    // The key existed before, so only the value set by the test is removed.
                    key.DeleteValue("LastInstalledWhitelabel", false);
                }
                else
                {
                    Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\FenviVex", false);
                }
                File.Delete(dataFile);
            }
        }

        /// <summary>
        /// Each message comes on its own connection, which the wrapper closes after writing, so
        /// ReadToEnd returns exactly one message. The 10 s limits on accept and read make a silent
        /// wrapper fail the test instead of hanging it.
        /// </summary>
        private static string Receive(TcpListener listener)
        {
            var accept = listener.AcceptTcpClientAsync();
            Assert.True(accept.Wait(10000), "no message from the wrapper");
            using var client = accept.Result;
            client.GetStream().ReadTimeout = 10000;
            using var reader = new StreamReader(client.GetStream(), Encoding.UTF8);
            return reader.ReadToEnd();
        }

        private static void Send(string whitelabel, string message)
        {
            // Connecting is retried while DatevWrapperPort is still missing (port 0) or nothing
            // listens yet. That means up to 50 failures, 100 ms apart. On the 51st failure the
            // filter is false and the exception ends the test.
            for (var i = 0; ; i++)
            {
                using var client = new TcpClient();
                try
                {
                    var port = (int)(Registry.CurrentUser.OpenSubKey($@"Software\{whitelabel}\NET")?.GetValue("DatevWrapperPort") ?? 0);
                    client.Connect(IPAddress.Loopback, port);
                }
                catch (Exception) when (i < 50)
                {
                    Thread.Sleep(100);
                    continue;
                }
                var bytes = Encoding.UTF8.GetBytes(message);
                client.GetStream().Write(bytes, 0, bytes.Length);
                // The wrapper closes each connection once its message has come.
                client.GetStream().ReadTimeout = 10000;
                // A read of 0 bytes means the wrapper closed the connection. If no close comes
                // within 10 s, the read throws.
                Assert.Equal(0, client.GetStream().Read(new byte[1], 0, 1));
                return;
            }
        }

        [Fact]
        public void RequestAdressatenAnswersTheContactsWithE164Numbers()
        {
            // "(030) 98 76-54" loses its brackets, spaces, hyphen and leading 0 and gains +49,
            // giving "+4930987654".
            Assert.Equal(new[] { "K1 Albrecht, Anna +4930987654", "K2 Zeller Bau GmbH +49711123456" },
                Ask("RequestAdressaten", "Adressaten"));
        }

        [Fact]
        public void RequestInstitutionenAnswersTheInstitutions()
        {
            // These come from the second contract. "0711 6673-0" becomes "+4971166730".
            Assert.Equal(new[] { "I1 Finanzamt Stuttgart +4971166730" }, Ask("RequestInstitutionen", "Institutionen"));
        }

        [Fact]
        public void NumberRulesKeepInternalNumbersAndFormatNationalOnes()
        {
            // Four digits count as internal here, so only the hyphen goes and no +49 is added.
            // Text that is not a number comes back unchanged, and a leading T is dropped before
            // the national number is formatted.
            Assert.Equal("1234", Utils.FormatPhonenumberE164("12-34", Constants.MAX_INTERN_LENGTH));
            Assert.Equal("CTI_Number", Utils.FormatPhonenumberE164("CTI_Number", Constants.MAX_INTERN_LENGTH));
            Assert.Equal("+49711123456", Utils.FormatPhonenumberE164("T0711 123456", Constants.MAX_INTERN_LENGTH));
        }
    }
}
