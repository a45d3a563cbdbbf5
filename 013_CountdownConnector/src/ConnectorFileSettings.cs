/*
 * Stores countdown configurations in an INI file below the roaming application data folder, one
 * section per countdown, named Countdown_0, Countdown_1 and so on.
 * ConnectorSettingsHelper.LoadSettings uses this file store when the file exists and
 * ConnectorSettings otherwise. CopySettings moves the list between any two stores through
 * IConnectorSettings. The file store is a single instance, created on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CountdownConnector
{
    internal class ConnectorFileSettings : PluginBase.PluginLogger, IConnectorSettings
    {
        private static ConnectorFileSettings? INSTANCE;
        private IniFile _iniFile;
        private FileInfo _iniFilePath;

        private ConnectorFileSettings()
        {
            // The folder and file name are fixed here and are not taken from any whitelabel
            // configuration.
            _iniFilePath = new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + $"\\Quarolin\\TeamSIP Countdown Connector\\CountdownConnector.ini");
            _iniFile = new IniFile(_iniFilePath.FullName);
        }

        ~ConnectorFileSettings()
        {
        }

        public bool IsConfigFileActive()
        {
            // A new FileInfo checks the disk on each call, rather than relying on the existence
            // state cached in _iniFilePath.
            return new FileInfo(_iniFilePath.FullName).Exists;
        }

        public static ConnectorFileSettings getInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new ConnectorFileSettings();
            }
            return INSTANCE;
        }

        public List<CountdownConfig> GetCountdownConfigs()
        {
            List<CountdownConfig> countdowns = new List<CountdownConfig>();
            int sectionCounter = 0;
            // Sections are read in order until the first one without a non-blank Guid, so a gap
            // ends the list. With Countdown_1 missing, Countdown_2 is never read.
            while (true)
            {
                var countdownSection = $"Countdown_" + sectionCounter++;
                string guid = _iniFile.Read("Guid", countdownSection);
                if (guid == null || guid.Trim().Length == 0)
                {
                    break;
                }

                var config = new CountdownConfig();
                config.Guid = guid;
                config.Text = _iniFile.Read("Text", countdownSection) ?? "Ihr Gespräch dauert bereits {0} Minuten.";
                try
                {
                    var enabled = _iniFile.Read("Enabled", countdownSection);
                    // Any integer above 0 counts as enabled, and a missing key means disabled. A
                    // missing CountdownSeconds means 300. A value such as "abc" throws, and the
                    // catch then sets the countdown to disabled with 300 seconds.
                    config.Enabled = int.Parse(enabled ?? "0") > 0;
                    config.CountdownSeconds = (uint)int.Parse(_iniFile.Read("CountdownSeconds", countdownSection) ?? "300");
                }
                catch (Exception exc)
                {
                    Log($"Error loading ini file at section {countdownSection}: {exc.Message}");
                    config.Enabled = false;
                    config.CountdownSeconds = 300u;
                }
                countdowns.Add(config);
            }
            return countdowns;
        }

        public void SetCountdownConfigs(List<CountdownConfig> configs)
        {
            if (configs == null)
            {
                return;
            }
            for (int i = 0; i < configs.Count; i++)
            {
                var this_countdown = configs[i];
                var subKeyName = $"Countdown_{i}";
                // A config without a Guid gets a new one, so its section passes the reader's Guid
                // check. The new Guid is not stored back into the config object.
                _iniFile.Write("Guid", this_countdown.Guid == null ? Guid.NewGuid().ToString() : this_countdown.Guid, subKeyName);
                _iniFile.Write("Text", this_countdown.Text, subKeyName);
                _iniFile.Write("Enabled", this_countdown.Enabled ? "1" : "0", subKeyName);
                _iniFile.Write("CountdownSeconds", this_countdown.CountdownSeconds.ToString() ?? "", subKeyName);
            }
            // Sections left from a longer list are deleted, so they do not come back on the next load.
            for (int i = configs.Count; _iniFile.KeyExists("Guid", $"Countdown_{i}"); i++)
            {
                // Deletion stops at the first index without a Guid key, which is also where
                // GetCountdownConfigs stops reading.
                _iniFile.DeleteSection($"Countdown_{i}");
            }
        }
    }

    internal class ConnectorSettingsHelper
    {
        public static IConnectorSettings LoadSettings()
        {
            if (ConnectorFileSettings.getInstance().IsConfigFileActive())
            {
                return ConnectorFileSettings.getInstance();
            }
            else
            {
                return ConnectorSettings.getInstance();
            }
        }

        /// <summary>
        /// The target's whole list is replaced by the source's list. For the file store, this also
        /// removes sections left over from a longer list.
        /// </summary>
        public static void CopySettings(IConnectorSettings source, IConnectorSettings target)
        {
            target.SetCountdownConfigs(source.GetCountdownConfigs());
        }
    }
}
