/*
 * Runs the Outlook add-in TfAddIn in-process, calling its ribbon callbacks by control id and
 * callback name the way Office would. Messages from the add-in to the client are caught by
 * ClientListener. Messages to the add-in go over TCP with SocketClient to the port the add-in
 * publishes as outlookAddinPort. xUnit makes a new instance for each test, so every test starts
 * and shuts down its own add-in. Dispose removes the port values and deletes only those registry
 * keys that did not exist before the test.
 */
using System.Drawing;
using System.Net.Sockets;
using System.Resources;
using System.Xml.Linq;
using FenviVex;
using FenviVex.IPC.Messages;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using OutlookHost;
using WinClient.Service.IPC;
using Xunit;

namespace Backend.Tests
{
    public class FenviVexTests : IDisposable
    {
        /// <summary>
        /// The check runs at construction, before the add-in or listener can create these keys. The
        /// list is parent first, so deleting the parent tree also removes the children, and the
        /// later calls pass false so they do not throw.
        /// </summary>
        private readonly string[] _newKeys = new[] { @"Software\Quarolin", @"Software\Quarolin\TeamSIP2go", @"Software\Quarolin\TeamSIP2go\NET" }
            .Where(k => Registry.CurrentUser.OpenSubKey(k) == null).ToArray();
        private readonly Application _outlook = new Application();
        private readonly TfAddIn _addIn = new TfAddIn();
        private readonly ClientListener _client = new ClientListener();
        private readonly RibbonHost _ribbon;

        public FenviVexTests()
        {
            // The add-in has to be started before its ribbon is asked for.
            _addIn.OnStartup(_outlook);
            _ribbon = new RibbonHost(_addIn.GetRibbonExtensibility(), "Microsoft.Outlook.Explorer");
        }

        public void Dispose()
        {
            _addIn.OnShutdown();
            _client.Dispose();
            using (var net = Registry.CurrentUser.OpenSubKey(ClientListener.RegistryPath, true))
            {
                net?.DeleteValue("outlookAddinPort", false);
                net?.DeleteValue("outlookClientPort", false);
            }
            foreach (var key in _newKeys) Registry.CurrentUser.DeleteSubKeyTree(key, false);
        }

        private static void Eventually(Func<bool> condition)
        {
            // Polls up to 150 times, 100 ms apart, which is about 15 s. The condition is then
            // asserted once more, so success on the last check still passes.
            for (var i = 0; i < 150 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition());
        }

        /// <summary>Sends as the client does, once the add-in listens on outlookAddinPort.</summary>
        private static void SendToAddIn(string id, string json)
        {
            // The published port may be missing (0) or not yet listening, so a plain connect is
            // tried until one succeeds.
            Eventually(() =>
            {
                var port = Registry.GetValue(@"HKEY_CURRENT_USER\" + ClientListener.RegistryPath, "outlookAddinPort", 0) as int? ?? 0;
                try { using (new TcpClient("127.0.0.1", port)) return true; }
                catch (SocketException) { return false; }
            });
            new SocketClient("outlookAddinPort").SendMessage(id, json);
        }

        [Fact]
        public void DiallingTheSelectedContactSendsInviteCallWithItsNumber()
        {
            _outlook.ActiveExplorer().AddToSelection(new ContactItem { FullName = "Erika", MobileTelephoneNumber = "0170 1234" });

            // The label is the number type followed by the number.
            Assert.Equal("Mobil: 0170 1234", _ribbon.Call("dialFirstButton", "getLabel"));
            _ribbon.Call("dialFirstButton", "onAction");

            Assert.True(_client.Messages.TryTake(out var message, 5000));
            // The message waits up to 5 s and arrives as "Id:json".
            Assert.Equal("InviteCall:{\"Number\":\"0170 1234\"}", message);
        }

        [Fact]
        public void MailSenderWithMarkupCharactersGetsItsNumberMenu()
        {
            // The &, < and > in the name must be escaped in the menu XML, or XElement.Parse
            // throws. After parsing, the label equals the raw name.
            var contact = new ContactItem { FullName = "Müller & <Söhne>", Email1Address = "ms@example.org", MobileTelephoneNumber = "0170 1234" };
            _outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts).Items.Add(contact);
            // The mail's sender is matched to the contact saved in the contacts folder above.
            _outlook.ActiveExplorer().AddToSelection(new MailItem { SenderName = contact.FullName, SenderEmailAddress = contact.Email1Address });

            var menu = XElement.Parse((string)_ribbon.Call("dialEmailContextMenu", "getContent"));
            Assert.Equal(contact.FullName, (string)menu.Elements().First().Attribute("label"));
        }

        [Fact]
        public void IncomingCallShowsItsStatusAndCaller()
        {
            // Direction 0 is the one shown as "Eingehender Anruf".
            SendToAddIn(IncomingCall.ID, "{\"CallerName\":\"Max\",\"CallerNumber\":\"0301234\",\"Direction\":0,\"CallID\":7}");

            Eventually(() => (string)_ribbon.Call("line2Info", "getLabel") == "Eingehender Anruf");
            Assert.Equal("Max", _ribbon.Call("line3Info", "getLabel"));
            Assert.Equal("0301234", _ribbon.Call("numberEditBox", "getText"));
        }

        [Fact]
        public void SpeedDialPhoneStateMapsToItsImage()
        {
            // "201" is sent as internal and "0301234" as external.
            SendToAddIn(Speeddials.ID, "[{\"Number\":\"201\",\"Label\":\"Anna\",\"Intern\":true},{\"Number\":\"0301234\",\"Label\":\"Bernd\",\"Intern\":false}]");
            Eventually(() => (string)_ribbon.Call("speedDial02", "getLabel") == "Bernd");

            // Without a state yet, an internal number shows free and an external one unknown.
            Assert.True(Shows("speedDial01", "PhoneStateFree"));
            Assert.True(Shows("speedDial02", "PhoneStateUnknown"));

            // State 2 applies only to the speed dial whose number matches, so speedDial01 stays
            // free.
            SendToAddIn(PhoneState.ID, "{\"Number\":\"0301234\",\"State\":2}");
            Eventually(() => Shows("speedDial02", "PhoneStateOnPhone"));
            Assert.True(Shows("speedDial01", "PhoneStateFree"));
        }

        private bool Shows(string id, string image)
        {
            // Only the top-left pixel is compared, which is enough to tell the state images apart.
            var shown = (Bitmap)_ribbon.Call(id, "getImage");
            var expected = (Bitmap)new ResourceManager("FenviVex.Properties.Resources", typeof(TfAddIn).Assembly).GetObject(image);
            return shown.GetPixel(0, 0).ToArgb() == expected.GetPixel(0, 0).ToArgb();
        }
    }
}
