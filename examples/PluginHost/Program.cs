/*
 * Console host that loads the plug-ins from the folder named by the first argument and initializes
 * each one, using its plug-in id as both id and context. Every later argument is split on spaces
 * and run by Run as one command against the event connectors or the phonebook connectors. At the
 * end Exit is called for every loaded plug-in on both managers. The command-line usage is in the
 * summary.
 */
using PluginBase;

namespace PluginHost
{
    /// <summary>
    /// Does the client's part for the connector plug-ins, as 008's EventConnectorManager and
    /// PhonebookConnectorManager do it: loads the plug-ins from a folder, starts one connector per
    /// plug-in (its plug-in id as context) and hands it the commands given, one per argument:
    /// "incoming|outgoing|established|cleared|cancelled number [name] [in|out] [duration]",
    /// "startup", "shutdown", "settings", "list", "search text", "wait seconds".
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The settings command opens plug-in forms, and WinForms expects those on a
        /// single-threaded apartment thread.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            // Without a plug-in folder it prints the usage and ends with exit code 1.
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: PluginHost.exe <pluginsFolder> [command]...");
                return 1;
            }

            var manager = new PluginManager("Quarolin", "TeamSIP 2go");
            Console.WriteLine(manager.LoadPlugins(Path.GetFullPath(args[0])) + " plug-ins loaded");
            foreach (var plugin in manager.Plugins.Values)
            {
                Console.WriteLine($"{plugin.PluginId} {plugin.Type} {plugin.Name}");
                // A new dictionary is made for each plug-in, so each Init gets its own instance.
                var hostVariables = new Dictionary<string, object> { { "language", "deu" }, { "maxInternLength", 4 } };
                var id = plugin.PluginId;
                // Any plug-in that is not an event connector is treated as a phonebook connector.
                if (plugin.Type == Plugin.PluginType.EventConnector)
                {
                    // The logger is set before Init, so messages written during Init reach the
                    // console; the countdown connector's "Initialized" line is one of them.
                    manager.EventPluginManager.SetLoggerCallback(id, id, Log);
                    manager.EventPluginManager.Init(id, id, hostVariables);
                }
                else
                {
                    manager.PhonebookPluginManager.SetLoggerCallback(id, id, Log);
                    manager.PhonebookPluginManager.Init(id, id, hostVariables);
                }
            }

            // Each argument is one command whose words are split on spaces, so a call command has
            // to be quoted as a single argument, and a name containing a space moves the later
            // fields along.
            foreach (var command in args.Skip(1))
            {
                Console.WriteLine("> " + command);
                Run(manager, command.Split(' '));
            }

            // Exit goes to both managers for every plug-in, whatever its type.
            foreach (var plugin in manager.Plugins.Values)
            {
                manager.EventPluginManager.Exit(plugin.PluginId, plugin.PluginId);
                manager.PhonebookPluginManager.Exit(plugin.PluginId, plugin.PluginId);
            }
            // Ends the plug-ins' own window threads as well.
            Environment.Exit(0);
            return 0;
        }

        /// <summary>
        /// The context printed in brackets is the plug-in id given at registration.
        /// </summary>
        private static void Log(string context, string logText)
        {
            Console.WriteLine($"[{context}] {logText}");
        }

        /// <summary>
        /// Carries out one command; words[0] chooses the action and the following words fill the
        /// call data.
        /// </summary>
        private static void Run(PluginManager manager, string[] words)
        {
            var events = manager.EventPluginManager;
            var phonebooks = manager.PhonebookPluginManager;
            var eventIds = manager.GetPluginsForType(Plugin.PluginType.EventConnector).Keys;
            var phonebookIds = manager.GetPluginsForType(Plugin.PluginType.PhoneBookConnector).Keys;
            // Built for every command, even those that send no call. CallId is always 1, so
            // "established" and a later "cleared" refer to the same call, and the countdown
            // connector matches them as "1". Direction: an explicit fourth word wins, for example
            // "incoming 123 Max out" is outgoing; with no fourth word, "outgoing" gives Outgoing
            // and anything else Incoming. A missing or non-numeric duration becomes 0.
            var info = new EventConnectorCallInfo
            {
                CallId = 1,
                UniqueCallId = "1",
                CallerNumber = words.ElementAtOrDefault(1) ?? string.Empty,
                CallerName = words.ElementAtOrDefault(2) ?? string.Empty,
                CallDirection = (words.ElementAtOrDefault(3) ?? (words[0] == "outgoing" ? "out" : "in")) == "out" ? EventConnectorCallDirection.Outgoing : EventConnectorCallDirection.Incoming,
                Duration = int.TryParse(words.ElementAtOrDefault(4), out var duration) ? duration : 0,
                CallStartTime = DateTime.Now,
            };

            switch (words[0])
            {
                case "incoming":
                    foreach (var id in eventIds) events.OnIncomingCall(id, id, info);
                    break;
                case "outgoing":
                    foreach (var id in eventIds) events.OnOutgoingCall(id, id, info);
                    break;
                // Only this event sets the connected time, and only "cleared" sets the end time
                // and the end reason.
                case "established":
                    info.CallConnectedTime = DateTime.Now;
                    foreach (var id in eventIds) events.OnEstablishedCall(id, id, info);
                    break;
                case "cleared":
                    info.CallEndTime = DateTime.Now;
                    info.CallEndReason = EventConnectorCallEndReason.CallEndReasonEndedByLocalOrRemoteUser;
                    foreach (var id in eventIds) events.OnClearedCall(id, id, info);
                    break;
                case "cancelled":
                    foreach (var id in eventIds) events.OnCancelledRinging(id, id, info);
                    break;
                case "startup":
                    foreach (var id in eventIds) events.OnStartUp(id, id);
                    break;
                case "shutdown":
                    foreach (var id in eventIds) events.OnShutDown(id, id);
                    break;
                case "settings":
                    foreach (var id in eventIds) events.OpenSettings(id, id);
                    foreach (var id in phonebookIds) phonebooks.OpenSettings(id, id);
                    break;
                case "list":
                    foreach (var id in phonebookIds) Print(phonebooks.GetList(id, id, true));
                    break;
                // The search text is the words after the command joined again with spaces: "search
                // Max Muster" searches for "Max Muster".
                case "search":
                    foreach (var id in phonebookIds) Print(phonebooks.Search(id, id, string.Join(" ", words.Skip(1))));
                    break;
                // Blocks this thread for the given number of seconds, so plug-in timers and
                // popups, such as elapsed countdowns, can fire before the next command.
                case "wait":
                    Thread.Sleep(int.Parse(words[1]) * 1000);
                    break;
                // An unknown command is reported on the error stream, and the remaining commands
                // still run.
                default:
                    Console.Error.WriteLine("unknown command " + words[0]);
                    break;
            }
        }

        /// <summary>
        /// Treats a null list or null Numbers as empty. When DisplayAs is null it shows first and
        /// last name: "Max" and "Muster" become "Max Muster". Each number prints as "Type Number",
        /// and the numbers are separated by commas.
        /// </summary>
        private static void Print(List<PhonebookEntry> entries)
        {
            foreach (var entry in entries ?? new List<PhonebookEntry>())
            {
                var numbers = (entry.Numbers ?? new List<PhoneNumber>()).Select(number => $"{number.Type} {number.Number}");
                Console.WriteLine($"{entry.DisplayAs ?? entry.Firstname + " " + entry.Lastname} ({entry.Company}, {entry.Email}): {string.Join(", ", numbers)}");
            }
        }
    }
}
