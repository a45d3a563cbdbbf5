/*
 * Tests the two HubSpot plug-ins against HubSpotServer, a local HTTP server fed from a temporary
 * JSON file of 230 contacts with a portalId and uiDomain. Each test gets a fresh company name and
 * context, so the plug-ins read accessToken and baseUrl from a registry key of their own.
 * LoadPlugins writes that key and then loads one plug-in folder through PluginManager. The phone
 * book tests page through GetList, including a failure once the server stops. The event test plays
 * an incoming call and checks the contact URL and the call record the server receives.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using HubSpot;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using PluginBase;
using Xunit;

namespace Backend.Tests
{
    public class HubSpotTests : IDisposable
    {
        private readonly string _company = "HubSpotTest" + Guid.NewGuid().ToString("N");
        private readonly string _context = Guid.NewGuid().ToString();
        private readonly HubSpotServer _server;
        private readonly string _baseUrl;

        public HubSpotTests()
        {
            // Contact i has id i, phone "+49 30 " + (100000 + i) and mobile "+49 171 " + (500000 +
            // i). Contact 42, for example, has phone "+49 30 100042".
            var contacts = new JArray(Enumerable.Range(1, 230).Select(i => new JObject
            {
                ["id"] = i.ToString(),
                ["properties"] = new JObject { ["lastname"] = "Name" + i, ["phone"] = "+49 30 " + (100000 + i), ["mobilephone"] = "+49 171 " + (500000 + i) }
            }));
            var data = Path.Combine(Path.GetTempPath(), "hubspot-" + Guid.NewGuid() + ".json");
            File.WriteAllText(data, new JObject { ["portalId"] = 4711, ["uiDomain"] = "app.example", ["contacts"] = contacts }.ToString());
            // Listening briefly on port 0 finds a free port, which is then released for the
            // server. Another process could take it in between.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new HubSpotServer(port, "secret", data);
            _server.Start();
            _baseUrl = "http://127.0.0.1:" + port;
        }

        public void Dispose()
        {
            _server.Stop();
            // The false argument means no exception is thrown when the key was never written.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + _company, false);
        }

        private PluginManager LoadPlugins(string part, string registryKey)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\" + _company + @"\" + registryKey))
            {
                key.SetValue("accessToken", "secret");
                key.SetValue("baseUrl", _baseUrl);
            }
            var manager = new PluginManager(_company, "Product");
            // Exactly one plug-in must come from the folder.
            Assert.Equal(1, manager.LoadPlugins(PluginFolder.Create(part)));
            return manager;
        }

        [Fact]
        public void GetListReturnsEveryContactOverAllPagesWithTypedNumbers()
        {
            const string id = "FA70CD66-4484-4ED6-A7D9-4ACC2755A87A";
            var phonebook = LoadPlugins("009_HubSpotPhoneBookConnector", "HubSpotConnector").PhonebookPluginManager;
            phonebook.Init(id, _context, new Dictionary<string, object> { { "language", "enu" } });

            var entries = new List<PhonebookEntry>();
            // true asks for the first page and false for the next one. An empty chunk ends the
            // loop.
            var chunk = phonebook.GetList(id, _context, true);
            for (int pages = 0; chunk.Count > 0; pages++)
            {
                // No page holds more than 100 entries, so 230 contacts need at least three pages.
                Assert.InRange(chunk.Count, 1, 100);
                entries.AddRange(chunk);
                chunk = phonebook.GetList(id, _context, false);
            }

            Assert.Equal(230, entries.Count);
            var last = entries.Single(e => e.Lastname == "Name230");
            Assert.Equal(DataSourceType.HubSpot, last.Source);
            // phone maps to Business and mobilephone to Mobile.
            Assert.Equal("+49 30 100230", last.Numbers.Single(n => n.Type == PhoneNumberType.Business).Number);
            Assert.Equal("+49 171 500230", last.Numbers.Single(n => n.Type == PhoneNumberType.Mobile).Number);
        }

        [Fact]
        public void GetListReportsAFailedPageAsAnError()
        {
            const string id = "FA70CD66-4484-4ED6-A7D9-4ACC2755A87A";
            var phonebook = LoadPlugins("009_HubSpotPhoneBookConnector", "HubSpotConnector").PhonebookPluginManager;
            phonebook.Init(id, _context, new Dictionary<string, object> { { "language", "enu" } });
            Assert.NotEmpty(phonebook.GetList(id, _context, true));

            _server.Stop();
            // With the server gone, the next page fails and GetList returns null. That is not an
            // empty list, so a failure stays distinct from the end of the pages.
            Assert.Null(phonebook.GetList(id, _context, false));
        }

        [Fact]
        public void MatchedIncomingCallFillsTheContactUrlAndLogsTheClearedCallOnce()
        {
            const string id = "A514C8A4-7F8B-43D1-98CA-0401CB22D9B2";
            // The test checks the contact URL the plug-in fills, not that a browser opens it: a fake xdg-open on
            // PATH records the URL if Mono hands it on; Mono 6.8 does not, and the plug-in then logs the URL it
            // failed to open. Either way no real browser starts.
            var bin = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "xdg-" + Guid.NewGuid())).FullName;
            var opened = Path.Combine(bin, "opened");
            // The script appends its first argument, the URL, to the file opened.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + opened + "'\n");
            Process.Start("chmod", "+x \"" + Path.Combine(bin, "xdg-open") + "\"")!.WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            // The directory goes first on PATH so the script is found before any real xdg-open.
            // PATH is restored in finally.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                const string url = "https://app.example/contacts/4711/contact/42";
                var log = new List<string>();
                // The event plug-in's settings sit under a sub key named by the context.
                var events = LoadPlugins("010_HubSpotEventConnector", @"HubSpotEventConnector\" + _context).EventPluginManager;
                events.SetLoggerCallback(id, _context, (c, text) => { lock (log) log.Add(text); });
                events.Init(id, _context, new Dictionary<string, object> { { "language", "enu" }, { "maxInternLength", 4 } });
                Func<bool> urlFilled = () =>
                {
                    // The lock matters because the logger callback may run on another thread.
                    lock (log) if (log.Any(l => l.Contains("opening " + url))) return true;
                    return File.Exists(opened) && File.ReadAllText(opened).Contains(url);
                };

                // "+4930100042" matches contact 42's phone "+49 30 100042" without its spaces.
                // Together with uiDomain and portalId 4711, that gives the URL above and the
                // association id 42.
                var call = new EventConnectorCallInfo { CallId = 7, CallerNumber = "+4930100042", MyNumber = "200", CallDirection = EventConnectorCallDirection.Incoming };
                // Init fetches the account details in the background; the call fills the page's URL once they are there.
                Assert.True(SpinWait.SpinUntil(() => { events.OnIncomingCall(id, _context, call); return SpinWait.SpinUntil(urlFilled, 200); }, 10000));

                call.CallStartTime = DateTime.Now.AddSeconds(-42);
                call.Duration = 42;
                call.CallEndReason = EventConnectorCallEndReason.CallEndReasonEndedByLocalOrRemoteUser;
                events.OnClearedCall(id, _context, call);
                // Clearing the same call twice must still produce only one record.
                events.OnClearedCall(id, _context, call);

                // This number matches no contact, so its cleared call must not be logged.
                var unknown = new EventConnectorCallInfo { CallId = 8, CallerNumber = "+4912345", CallDirection = EventConnectorCallDirection.Incoming };
                events.OnIncomingCall(id, _context, unknown);
                events.OnClearedCall(id, _context, unknown);

                var logged = Assert.Single(_server.Calls);
                // The duration of 42 s is sent in milliseconds, as "42000".
                Assert.Equal("42000", (string)logged["properties"]["hs_call_duration"]);
                Assert.Equal("INBOUND", (string)logged["properties"]["hs_call_direction"]);
                Assert.Equal("COMPLETED", (string)logged["properties"]["hs_call_status"]);
                Assert.Equal("+4930100042", (string)logged["properties"]["hs_call_from_number"]);
                Assert.Equal(42, (int)logged["associations"][0]["to"]["id"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
