/*
 * Hosts the add-in inside Outlook. The constructor publishes the instance through Globals and
 * hooks Startup and Shutdown. Startup builds the automation client, the ClientHandler and the
 * ribbon, links the ribbon to the client, and subscribes to the explorer's selection changes,
 * which then update the ribbon's flags. Shutdown disposes the ClientHandler.
 */
using System;
using System.Configuration;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace FenviVex
{
    public static class Globals
    {
        public static TfAddIn TfAddIn { get; internal set; }
    }

    /// <summary>
    /// The add-in's settings: the appSettings of FenviVex.dll.config beside the add-in.
    /// </summary>
    public class TfConfig
    {
        private readonly KeyValueConfigurationCollection _settings =
            ConfigurationManager.OpenExeConfiguration(typeof(TfConfig).Assembly.Location).AppSettings.Settings;

        public string GetValue(string key)
        {
            return _settings[key]?.Value ?? string.Empty;
        }
    }

    /// <summary>
    /// The add-in class Outlook creates. Start-up connects to the client, the ribbon is handed to
    /// Outlook afterwards, and selection changes in the explorer go to the ribbon.
    /// </summary>
    public class TfAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        private TfAutomationClient _manager;
        private TfRibbon _ribbon;
        private Outlook.Explorer _explorer;

        public ClientHandler ClientHandler { get; private set; }

        public TfConfig Config { get; } = new TfConfig();

        public TfAddIn()
        {
            // This is set first because TfDefines.APP_REGISTRY_PATH, TfUtils.GetContactFolders and
            // the options dialog all reach the add-in through Globals.TfAddIn.
            Globals.TfAddIn = this;
            Startup += TfAddIn_Startup;
            Shutdown += TfAddIn_Shutdown;
        }

        private void TfAddIn_Startup(object sender, EventArgs e)
        {
            TfUtils.Log("TfAddIn_Startup");
            _manager = new TfAutomationClient();
            ClientHandler = new ClientHandler(_manager);
            _ribbon = new TfRibbon(_manager, new TfCommon());
            _manager.SetRibbon(_ribbon);

            _explorer = Application.ActiveExplorer();
            // The explorer is kept in a field so the object whose event is subscribed stays
            // referenced for the add-in's lifetime.
            _explorer.SelectionChange += Explorer_SelectionChange;
        }

        private void TfAddIn_Shutdown(object sender, EventArgs e)
        {
            ClientHandler?.Dispose();
        }

        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            // Returns null if Startup has not yet created the ribbon.
            return _ribbon;
        }

        private void Explorer_SelectionChange()
        {
            Outlook.Selection selection = _explorer.Selection;
            // Outlook collections are 1-based, so selection[1] is the first item. When several
            // items are selected, only the first one sets both flags. An empty selection clears
            // both.
            object item = selection.Count > 0 ? selection[1] : null;
            _ribbon.SetContactItemSelected(item is Outlook.ContactItem);
            _ribbon.SetMailItemSelected(item is Outlook.MailItem);
        }
    }
}
