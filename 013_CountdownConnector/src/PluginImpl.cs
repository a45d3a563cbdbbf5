/*
 * An event connector exported through MEF that drives a CountdownHandler from the host's call
 * events. Init and OpenSettings both load the countdown list from ConnectorSettingsHelper and pass
 * it to the handler through setConfig. OnEstablishedCall and OnClearedCall forward the call id as
 * a string, and Exit closes any reminder dialogs still open. The logger callback is passed on to
 * the handler and the file settings singleton, and most other interface callbacks do nothing.
 */
using PluginBase;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace CountdownConnector
{
    /// <summary>
    /// Event connector that reminds the user of the call duration once each configured countdown
    /// is reached after a call was established.
    /// </summary>
    [Export(typeof(IEventConnector))]
    public class PluginImpl : PluginLogger, IEventConnector
    {
        /// <summary>
        /// Name of the registry key below Software\&lt;company&gt; that holds the countdowns.
        /// </summary>
        public const string CONNECTOR_NAME_TECHNICAL = "CountdownConnector";

        /// <summary>
        /// The one handler behind all the callbacks, so the calls it tracks and its config live as
        /// long as this plug-in instance.
        /// </summary>
        private readonly CountdownHandler _countdownHandler = new CountdownHandler();

        public override string SetLoggerCallback(string context, Plugin.LoggerCallBack callback)
        {
            // Passes the same callback and context to the handler and the settings singleton, so
            // their messages reach the host the same way as this class's Log.
            _countdownHandler.SetLoggerCallback(context, callback);
            ConnectorFileSettings.getInstance().SetLoggerCallback(context, callback);
            return base.SetLoggerCallback(context, callback);
        }

        public PluginInfo GetPluginInfo()
        {
            // Capabilities announces a settings dialog, so the host can call OpenSettings;
            // PluginId is the fixed identifier of this plug-in.
            return new PluginInfo
            {
                Name = "Countdown Connector",
                Description = "Erinnert nach Ablauf eines Countdowns an die Gesprächsdauer.",
                Author = "QuaroLin GmbH",
                Version = "1.0",
                InterfaceVersion = 1,
                PluginId = "59B15066-D66E-42C4-BB09-764FA0A7486E",
                Capabilities = (int)EventConnectorCaps.HasSettingsDialog,
            };
        }

        public void SetWhitelabelInfo(string whitelabelCompanyNameShort, string whitelabelProductName)
        {
            // These are static values: FormPopup uses WhitelabelProductName as its title in
            // OnLoad, so popups shown before this call get whatever the field held before.
            Defines.WhitelabelCompanyNameShort = whitelabelCompanyNameShort;
            Defines.WhitelabelProductName = whitelabelProductName;
        }

        public void SetLanguage(string languagecode)
        {
        }

        public void Init(string context, Dictionary<string, object> config)
        {
            // Ignores the context and the host's config dictionary and reads the countdowns from
            // the stored settings.
            _countdownHandler.setConfig(ConnectorSettingsHelper.LoadSettings().GetCountdownConfigs());
            Log(CONNECTOR_NAME_TECHNICAL + ": Initialized");
        }

        public void Exit(string context)
        {
            _countdownHandler.CloseAllOpenDialogs();
        }

        public void Cleanup(string context)
        {
        }

        public void OnIncomingCall(EventConnectorCallInfo info)
        {
        }

        public void OnOutgoingCall(EventConnectorCallInfo info)
        {
        }

        public void OnEstablishedCall(EventConnectorCallInfo info)
        {
            // The id is turned into a string in the same way as in OnClearedCall, so both events
            // name the same call to the handler.
            _countdownHandler.OnEstablishedCall(info.CallId.ToString());
        }

        public void OnClearedCall(EventConnectorCallInfo info)
        {
            _countdownHandler.OnClearedCall(info.CallId.ToString());
        }

        public void OnCancelledRinging(EventConnectorCallInfo info)
        {
        }

        public void OnPresenceStateChanged(EventConnectorPresenceInfo info)
        {
        }

        public void OnMyPresenceStateChanged(EventConnectorPresenceInfo info)
        {
        }

        public void OnStartUp()
        {
        }

        public void OnShutDown()
        {
        }

        /// <summary>
        /// Shows the options form; on OK the countdowns are saved to the active store and used
        /// from then on.
        /// </summary>
        public void OpenSettings(string context)
        {
            // Loads the settings afresh, so the dialog starts from what is stored now and not from
            // a copy held in memory.
            var settings = ConnectorSettingsHelper.LoadSettings();
            using (var form = new FormSettings(settings.GetCountdownConfigs()))
            {
                // Nothing is saved on Cancel, and the handler keeps the countdowns it already has.
                if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    settings.SetCountdownConfigs(form.Configs);
                    // The handler gets the list read back from the settings after saving, not
                    // form.Configs directly.
                    _countdownHandler.setConfig(settings.GetCountdownConfigs());
                }
            }
        }

        public void InitialzeSettings(string context)
        {
        }
    }
}
