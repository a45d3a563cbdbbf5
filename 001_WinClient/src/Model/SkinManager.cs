/*
 * Loads the UI skin into the static Skin property from skins\<name>\skin.xml under the application
 * directory. The skin name comes from the user's registry value "skin" and falls back to the
 * configured default skin. The name is written back to the registry only after a successful load.
 * The XML is first checked against skin.xsd; validation errors clear IsSkinValid but do not stop
 * deserialization.
 */
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml.Schema;
using System.Xml.Serialization;
using Microsoft.Win32;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using QUAROZO.Utilities;

using WinClient.Tools;

namespace WinClient.Model
{
    public class SkinManager
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static event PropertyChangedEventHandler? PropertyChanged;

        private static void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }

        public static bool IsSkinValid { get; set; }

        public static Skin? Skin { get; set; }

        public static string GetCurrentSkin()
        {
            var currentSkin = Convert.ToString(RegistryUtils.GetRegistryValue(Registry.CurrentUser, Constants.RegistryPathClient, "skin") ?? string.Empty);

            if (string.IsNullOrWhiteSpace(currentSkin))
            {
                currentSkin = ApplicationBaseX.Instance().CONFIG.DefaultSkin;
            }

            return currentSkin;
        }

        public static void SaveSkin(string name)
        {
            if (!string.IsNullOrWhiteSpace(name))
            {
                RegistryUtils.SetRegistryValue(Constants.RegistryPathClient, "skin", name);
            }
        }

        /// <summary>
        /// Clears any previous skin, then loads the stored skin or the default one.
        /// </summary>
        public static void LoadSkin(ApplicationBaseX applicationBase)
        {
            Skin = null;

            LoadSkin(GetCurrentSkin(), applicationBase);
        }

        public static void LoadSkin(string name, ApplicationBaseX applicationBase)
        {
            // Reset for each attempt; ValidationCallBack sets it false on any validation error in
            // this file.
            IsSkinValid = true;
            var skinpath = AppDomain.CurrentDomain.BaseDirectory + "skins\\" + name;
            var filepath = skinpath + "\\skin.xml";
            var xsdpath = skinpath + "\\skin.xsd";

            log.Debug(filepath);

            if (!File.Exists(filepath))
            {
                log.Warn("Skin not exists: " + filepath);
                // Missing file: retry once with the configured default skin. The name check ends
                // the recursion when the default itself is missing, and Skin is then left as it
                // was.
                if (name != applicationBase.CONFIG.DefaultSkin)
                {
                    log.Info($"Try loading skin '{applicationBase.CONFIG.DefaultSkin}' from config.ini");
                    LoadSkin(applicationBase.CONFIG.DefaultSkin, applicationBase);
                }
                return;
            }

            XmlTools.ValidateXSD(filepath, xsdpath, ValidationCallBack);

            try
            {
                var serializer = XmlSerializer.FromTypes(new[] { typeof(Skin) })[0];

                TextReader reader = new StreamReader(filepath);
                Skin = (Skin)serializer.Deserialize(reader);
                reader.Close();
            }
            catch (Exception e)
            {
                log.Error($"Error loading skin '{name}'", e);
            }

            // After a failed load, fall back to the default skin, or log a fatal error if the
            // default itself failed. For example, if "blue" fails to parse, the default is loaded
            // and saved to the registry instead.
            if (Skin == null && name != applicationBase.CONFIG.DefaultSkin)
            {
                LoadSkin(applicationBase.CONFIG.DefaultSkin, applicationBase);
            }
            else if (Skin == null)
            {
                log.Fatal("Unable to load skin: " + name);
            }
            else
            {
                // SkinPath ends with a backslash, for example ...\skins\blue\.
                Skin.SkinPath = skinpath + "\\";
                SaveSkin(name);
            }
        }

        /// <summary>
        /// Warnings are only logged; any other severity marks the skin invalid and logs the line
        /// number.
        /// </summary>
        private static void ValidationCallBack(object? sender, ValidationEventArgs args)
        {
            if (args.Severity == XmlSeverityType.Warning)
            {
                log.Warn($"Skinvalidierung. Warnung: {args.Message}");
            }
            else
            {
                IsSkinValid = false;
                log.Error($"Skinvalidierung. Fehler in Zeile {args.Exception.LineNumber}. {args.Message}");
            }
        }

        /// <summary>
        /// Shows the localized corrupt-SVG message and returns true when the exception text
        /// contains SVGImageEx.Source; otherwise it returns false and shows nothing.
        /// </summary>
        public static bool CheckExceptionMessageForCorruptSVGImage(string message)
        {
            if (message.IndexOf("SVGImageEx.Source") != -1)
            {
                MessageBox.Show(Localization.GetString("Skin_ErrorCorruptSVG"));
                return true;
            }
            return false;
        }
    }
}
