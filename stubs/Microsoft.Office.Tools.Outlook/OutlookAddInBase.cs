// Stand-in for the VSTO Outlook add-in base (Microsoft.Office.Tools.Outlook): Outlook creates the
// add-in, hands it its Application, starts it, asks it for its ribbon and shuts it down.
using System;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools.Outlook
{
    public abstract class OutlookAddInBase
    {
        public Microsoft.Office.Interop.Outlook.Application Application { get; private set; }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return null;
        }

        /// <summary>Called by the host when it loads the add-in.</summary>
        public void OnStartup(Microsoft.Office.Interop.Outlook.Application application)
        {
            Application = application;
            Startup?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Called by the host after start-up to get the add-in's ribbon.</summary>
        public IRibbonExtensibility GetRibbonExtensibility()
        {
            return CreateRibbonExtensibilityObject();
        }

        /// <summary>Called by the host when it unloads the add-in.</summary>
        public void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }
    }
}
