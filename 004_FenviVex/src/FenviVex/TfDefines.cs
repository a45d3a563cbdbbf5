namespace FenviVex
{
    public static class TfDefines
    {
        /// <summary>The ribbon XML holds this many speed dial buttons; the options may show fewer.</summary>
        public const int DEFAULT_SPEEDDIAL_COUNT = 10;

        public const string REGISTRY_KEY_SPEEDDIAL_COUNT = "speedDialCount";

        /// <summary>The add-in's own settings, under HKCU.</summary>
        public static string APP_REGISTRY_PATH => @"Software\" + Globals.TfAddIn.Config.GetValue("companyNameShort") + "\\" + Globals.TfAddIn.Config.GetValue("productName") + "\\OutlookAddin";
    }
}
