namespace FenviVex.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx: the IDS_* texts and the ribbon images.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("FenviVex.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string IDS_ABWESEND => ResourceManager.GetString("IDS_ABWESEND");
        internal static string IDS_ANWESEND => ResourceManager.GetString("IDS_ANWESEND");
        internal static string IDS_BEREIT => ResourceManager.GetString("IDS_BEREIT");
        internal static string IDS_CALLHOLD => ResourceManager.GetString("IDS_CALLHOLD");
        internal static string IDS_DIALING => ResourceManager.GetString("IDS_DIALING");
        internal static string IDS_DONOTDISTURB => ResourceManager.GetString("IDS_DONOTDISTURB");
        internal static string IDS_INCOMINGCALL => ResourceManager.GetString("IDS_INCOMINGCALL");
        internal static string IDS_NICHT_BEREIT => ResourceManager.GetString("IDS_NICHT_BEREIT");
        internal static string IDS_OFFLINE => ResourceManager.GetString("IDS_OFFLINE");
        internal static string IDS_UNKNOWN => ResourceManager.GetString("IDS_UNKNOWN");
        internal static string IDS_VERBUNDEN => ResourceManager.GetString("IDS_VERBUNDEN");

        internal static global::System.Drawing.Bitmap Accept => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Accept");
        internal static global::System.Drawing.Bitmap AppIcon16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("AppIcon16");
        internal static global::System.Drawing.Bitmap AppIcon32 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("AppIcon32");
        internal static global::System.Drawing.Bitmap Available => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Available");
        internal static global::System.Drawing.Bitmap Away => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Away");
        internal static global::System.Drawing.Bitmap DnD => (global::System.Drawing.Bitmap)ResourceManager.GetObject("DnD");
        internal static global::System.Drawing.Bitmap Hangup => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Hangup");
        internal static global::System.Drawing.Bitmap Offline => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Offline");
        internal static global::System.Drawing.Bitmap PhoneStateFree => (global::System.Drawing.Bitmap)ResourceManager.GetObject("PhoneStateFree");
        internal static global::System.Drawing.Bitmap PhoneStateOnPhone => (global::System.Drawing.Bitmap)ResourceManager.GetObject("PhoneStateOnPhone");
        internal static global::System.Drawing.Bitmap PhoneStateRinging => (global::System.Drawing.Bitmap)ResourceManager.GetObject("PhoneStateRinging");
        internal static global::System.Drawing.Bitmap PhoneStateUnknown => (global::System.Drawing.Bitmap)ResourceManager.GetObject("PhoneStateUnknown");
    }
}
