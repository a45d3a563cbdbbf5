/*
 * Loads the 012 and 013 plug-ins once for the class into a static PluginManager under a fresh
 * company name. The tests drive them through EventPluginManager, each with a new upper-case GUID
 * context, so the plug-ins' state is shared between tests but kept apart per context. Settings go
 * to HKEY_CURRENT_USER under Software\Company\connector and are written before Init reads them.
 * The TanssId test reads the HTTP request line the plug-in sends to a local listener. The
 * CountdownId tests count open FormPopup windows. One test loads a folder that holds the same
 * plug-in twice.
 */
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Microsoft.Win32;
using PluginBase;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The event connector plug-ins 012 (TANSS) and 013 (Countdown), loaded from a plug-ins folder
    /// and driven through 015's managers as the client does it.
    /// </summary>
    public class PluginHostTests
    {
        private const string TanssId = "13E5A786-0AA7-4BA6-8F69-F034B3471914";
        private const string CountdownId = "59B15066-D66E-42C4-BB09-764FA0A7486E";
        private static readonly string Company = "BackendTests" + Guid.NewGuid().ToString("N");
        private static readonly PluginManager Manager = new PluginManager(Company, "Tests");

        /// <summary>
        /// The static constructor runs once, before the first test touches Manager.
        /// </summary>
        static PluginHostTests() => Manager.LoadPlugins(PluginFolder.Create("012_TANSSEventConnector", "013_CountdownConnector"));

        private static void Init(string pluginId, string context)
        {
            // Every Init gets the language deu and maxInternLength 4.
            Manager.EventPluginManager.Init(pluginId, context, new Dictionary<string, object> { { "language", "deu" }, { "maxInternLength", 4 } });
        }

        /// <summary>Gives the countdown plug-in one countdown of 1 s and initialises it under the context. The tests remove only
        /// Countdown_0 afterwards: the plug-in holds its settings key open for the whole process.</summary>
        private static void InitCountdown(string context)
        {
            // Enabled is 1 and the countdown lasts 1 s, so it has run out by the plug-in's first
            // check.
            using (var key = Registry.CurrentUser.CreateSubKey($@"Software\{Company}\CountdownConnector\Countdown_0"))
            {
                key.SetValue("Enabled", 1, RegistryValueKind.DWord);
                key.SetValue("CountdownSeconds", 1, RegistryValueKind.DWord);
                key.SetValue("Text", "{0} Minuten");
            }
            Init(CountdownId, context);
        }

        /// <summary>
        /// Counts the process's open forms whose type name is FormPopup.
        /// </summary>
        private static int CountPopups() => Application.OpenForms.Cast<Form>().Count(form => form.GetType().Name == "FormPopup");

        private static bool WaitFor(Func<bool> condition, int seconds)
        {
            // Polls every 100 ms for up to seconds × 10 tries, then returns one last check.
            for (var i = 0; i < seconds * 10 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public async Task IncomingCallSendsTheFormattedNumberToTanss()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var context = Guid.NewGuid().ToString().ToUpper();
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey($@"Software\{Company}\TANSSEventConnector\{context}"))
                {
                    key.SetValue("mitarbeiterID", "42");
                    key.SetValue("tanssUrl", $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/tanss");
                }
                Init(TanssId, context);
                // Accepting starts after Init and before the call, so the plug-in's connection is
                // the first to be taken.
                var accept = listener.AcceptTcpClientAsync();

                Manager.EventPluginManager.OnIncomingCall(TanssId, context, new EventConnectorCallInfo { CallerNumber = "03012345678" });

                // WhenAny returns accept only if the connection came within 20 s.
                Assert.Same(accept, await Task.WhenAny(accept, Task.Delay(20000)));
                using var client = await accept;
                var requestLine = new StreamReader(client.GetStream()).ReadLine();
                // "03012345678" loses its leading 0 and gains +49, and the + is URL-encoded as
                // %2B. maID comes from the registry value written above.
                Assert.Equal("GET /tanss?section=estos&sub=in&header=false&maID=42&nr=%2B493012345678&dir=0 HTTP/1.1", requestLine);
            }
            finally
            {
                listener.Stop();
                Registry.CurrentUser.DeleteSubKeyTree($@"Software\{Company}\TANSSEventConnector", false);
            }
        }

        [Fact]
        public void PluginFoundInTwoFoldersIsListedOnce()
        {
            var plugins = PluginFolder.Create("012_TANSSEventConnector");
            // The same DLLs are copied into a second sub folder, yet the plug-in must be listed
            // only once, under TanssId.
            var copy = Directory.CreateDirectory(Path.Combine(plugins, "012_copy")).FullName;
            foreach (var file in Directory.GetFiles(Path.Combine(plugins, "012_TANSSEventConnector")))
            {
                File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            }
            var manager = new PluginManager(Company, "Tests");

            Assert.NotEqual(0, manager.LoadPlugins(plugins));
            Assert.Equal(TanssId, Assert.Single(manager.Plugins).Key);
        }

        [Fact]
        public void TwoPluginsUnderOneContextEachAnswerForThemselves()
        {
            var context = Guid.NewGuid().ToString().ToUpper();
            var events = Manager.EventPluginManager;

            // Both plug-ins share one context, and each must still report its own id.
            Assert.Equal(TanssId, events.GetPluginInfo(TanssId, context).PluginId);
            Assert.Equal(CountdownId, events.GetPluginInfo(CountdownId, context).PluginId);
            events.Cleanup(TanssId, context);
            events.Cleanup(CountdownId, context);
        }

        [Fact]
        public void CountdownWithoutEnabledOrSecondsValuesStillStarts()
        {
            var context = Guid.NewGuid().ToString().ToUpper();
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey($@"Software\{Company}\CountdownConnector\Countdown_0"))
                {
                    // Only Text is written; Enabled and CountdownSeconds are left out on purpose.
                    key.SetValue("Text", "{0} Minuten");
                }
                Assert.Null(Record.Exception(() => Init(CountdownId, context)));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKey($@"Software\{Company}\CountdownConnector\Countdown_0", false);
            }
        }

        [Fact]
        public void CountdownShowsItsPopupOnlyForACallHeldPastIt()
        {
            var context = Guid.NewGuid().ToString().ToUpper();
            try
            {
                InitCountdown(context);
                var events = Manager.EventPluginManager;

                // Call 2 is cleared before the countdown's check runs (every 10 s), call 1 is held.
                events.OnEstablishedCall(CountdownId, context, new EventConnectorCallInfo { CallId = 1 });
                events.OnEstablishedCall(CountdownId, context, new EventConnectorCallInfo { CallId = 2 });
                events.OnClearedCall(CountdownId, context, new EventConnectorCallInfo { CallId = 2 });
                // The plug-in checks every 10 s, so up to 60 s is allowed.
                Assert.True(WaitFor(() => CountPopups() > 0, 60));
                // The half second gives a second popup time to appear. The count of 1 then shows
                // that call 2 got none.
                Thread.Sleep(500);
                Assert.Equal(1, CountPopups());

                // Clearing call 1 must close its popup.
                events.OnClearedCall(CountdownId, context, new EventConnectorCallInfo { CallId = 1 });
                Assert.True(WaitFor(() => CountPopups() == 0, 30));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKey($@"Software\{Company}\CountdownConnector\Countdown_0", false);
            }
        }

        [Fact]
        public void CountdownExitClosesItsOpenPopups()
        {
            var context = Guid.NewGuid().ToString().ToUpper();
            var events = Manager.EventPluginManager;
            try
            {
                InitCountdown(context);
                events.OnEstablishedCall(CountdownId, context, new EventConnectorCallInfo { CallId = 3 });
                Assert.True(WaitFor(() => CountPopups() > 0, 60));
                Thread.Sleep(500);

                // Exit alone must close the popup while call 3 is still established.
                events.Exit(CountdownId, context);
                Assert.True(WaitFor(() => CountPopups() == 0, 10));
            }
            finally
            {
                // Call 3 is cleared so it does not stay established in the shared plug-in for the
                // tests that follow.
                events.OnClearedCall(CountdownId, context, new EventConnectorCallInfo { CallId = 3 });
                Registry.CurrentUser.DeleteSubKey($@"Software\{Company}\CountdownConnector\Countdown_0", false);
            }
        }
    }
}
