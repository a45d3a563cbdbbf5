/*
 * Drives two URL event connector plugins through PluginManager and its EventPluginManager. Each
 * test writes the connector's settings under a per-instance company key in HKCU, loads both
 * plugins and initialises one by id and context, then feeds it call events. A background loop on a
 * loopback listener records the target of each HTTP request and answers 200, so the silent
 * connector's tests assert on the requested path and query. The other connector's test waits for
 * its log line instead, collected through the logger callback.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using PluginBase;
using Xunit;

namespace Backend.Tests
{
    public class UrlEventConnectorTests : IDisposable
    {
        private const string SilentUrlId = "935FB7B9-DB92-4B86-BDC2-329D005F6D68";
        private const string UrlId = "3A7BC8D4-52A2-4D75-B2EF-97EF2531BAD8";
        private const string Context = "connector1";

        /// <summary>
        /// A new company name per test instance keeps settings written by other instances or
        /// earlier runs apart.
        /// </summary>
        private readonly string _company = "UrlTest" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Blocking collections let the tests wait with a timeout for items added from the listener
        /// thread or the logger callback.
        /// </summary>
        private readonly BlockingCollection<string> _log = new BlockingCollection<string>();
        private readonly BlockingCollection<string> _requests = new BlockingCollection<string>();
        /// <summary>
        /// Port 0 lets the OS pick a free port; BaseUrl reads the chosen port back after Start.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public UrlEventConnectorTests()
        {
            _listener.Start();
            Task.Run(() =>
            {
                // Records the request line's target and answers 200.
                while (true)
                {
                    using var client = _listener.AcceptTcpClient();
                    var stream = client.GetStream();
                    var requestLine = new StreamReader(stream).ReadLine() ?? "";
                    // Keeps the second space-separated token, e.g. "GET /in?x=1 HTTP/1.1" gives
                    // "/in?x=1".
                    _requests.Add(requestLine.Split(' ')[1]);
                    // An empty body with Connection: close lets the client finish reading the
                    // response as soon as the connection is disposed.
                    var answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    stream.Write(answer, 0, answer.Length);
                }
            });
        }

        private string BaseUrl => "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>Stores the connector's settings as the client does and initialises it through EventPluginManager.</summary>
        private EventPluginManager Start(string pluginId, string registryName, Dictionary<string, string> settings)
        {
            // Settings go under Software\company\registryName\context, one value per dictionary
            // entry, stored as strings.
            using (var key = Registry.CurrentUser.CreateSubKey($"Software\\{_company}\\{registryName}\\{Context}"))
            {
                foreach (var setting in settings) key.SetValue(setting.Key, setting.Value);
            }
            var manager = new PluginManager(_company, "Client");
            // Both plugin folders are loaded and exactly two plugins must be found.
            Assert.Equal(2, manager.LoadPlugins(PluginFolder.Create("003_SilentUrlEventConnector", "007_UrlEventConnector")));
            var events = manager.EventPluginManager;
            events.SetLoggerCallback(pluginId, Context, (context, text) => _log.Add(text));
            // The logger callback is set before Init, so lines logged during initialisation also
            // reach _log.
            events.Init(pluginId, Context, new Dictionary<string, object> { { "language", "deu" } });
            return events;
        }

        /// <summary>
        /// Builds the same incoming call each time; intern and duration change only for the filter
        /// test.
        /// </summary>
        private static EventConnectorCallInfo Call(bool intern = false, int duration = 0) => new EventConnectorCallInfo
        {
            CallerName = "Max Muster",
            CallerNumber = "08912345678",
            MyName = "Erika",
            MyNumber = "21",
            CallId = 7,
            UniqueCallId = "guid-1",
            CallDirection = EventConnectorCallDirection.Incoming,
            IsIntern = intern,
            Duration = duration,
        };

        [Fact]
        public void SilentUrlCallsTheIncomingUrlWithTheCallsData()
        {
            var events = Start(SilentUrlId, "SilentUrlEventConnector", new Dictionary<string, string>
            {
                { "incoming", BaseUrl + "/in?from=%CALLER_NAME%&nr=%CALLER_NUMBER%&to=%CALLEE_NAME%&ext=%CALLEE_NUMBER%&dir=%DIRECTION%&id=%CALL_ID%&guid=%CALL_GUID%" },
                { "numberFormat", "00CAN" },
                { "onlyExternIncoming", "True" },
                { "userNumber", "4711" },
            });

            events.OnIncomingCall(SilentUrlId, Context, Call());

            Assert.True(_requests.TryTake(out var request, 10000));
            // The space is sent as %20, and the caller number 08912345678 becomes 00498912345678
            // under the 00CAN format. The callee number comes from userNumber 4711, not MyNumber
            // 21.
            Assert.Equal("/in?from=Max%20Muster&nr=00498912345678&to=Erika&ext=4711&dir=in&id=7&guid=guid-1", request);
        }

        [Fact]
        public void SilentUrlSendsNothingForFilteredCalls()
        {
            var events = Start(SilentUrlId, "SilentUrlEventConnector", new Dictionary<string, string>
            {
                { "incoming", BaseUrl + "/in" },
                { "onlyExternIncoming", "1" },
                { "cleared", BaseUrl + "/cleared?d=%DURATION%" },
                { "minimumDuration", "10" },
            });

            // The intern call is dropped by onlyExternIncoming, and duration 9 is below
            // minimumDuration 10; only duration 10 should produce a request.
            events.OnIncomingCall(SilentUrlId, Context, Call(intern: true));
            events.OnClearedCall(SilentUrlId, Context, Call(duration: 9));
            events.OnClearedCall(SilentUrlId, Context, Call(duration: 10));

            Assert.True(_requests.TryTake(out var request, 10000));
            Assert.Equal("/cleared?d=10", request);
            // Any second request within 500 ms would mean a filtered call was sent.
            Assert.False(_requests.TryTake(out _, 500));
        }

        [Fact]
        public void UrlFillsTheIncomingUrlWithTheCallsData()
        {
            var events = Start(UrlId, "URLEventConnector", new Dictionary<string, string>
            {
                { "incoming", BaseUrl + "/in?nr=%CALLER_NUMBER%&id=%CALL_ID%" },
            });

            events.OnIncomingCall(UrlId, Context, Call());

            // Expects the caller number in +49 form with the plus percent-encoded as %2B.
            var expected = "URL event connector: Open " + BaseUrl + "/in?nr=%2B498912345678&id=7";
            var deadline = DateTime.Now.AddSeconds(10);
            // Each wait is the time left until the deadline, clamped at zero, so other log lines
            // are skipped while the total wait stays near 10 seconds.
            while (_log.TryTake(out var line, Math.Max(0, (int)(deadline - DateTime.Now).TotalMilliseconds)))
            {
                if (line == expected) return;
            }
            Assert.Fail("not filled: " + expected);
        }

        public void Dispose()
        {
            _listener.Stop();
            // false lets cleanup pass when the test never created the key.
            Registry.CurrentUser.DeleteSubKeyTree("Software\\" + _company, false);
        }
    }
}
