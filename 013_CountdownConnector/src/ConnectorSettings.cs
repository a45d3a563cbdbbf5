/*
 * Stores the countdown configurations in the current user's registry, under a key whose path is
 * built from Defines.WhitelabelCompanyNameShort and PluginImpl.CONNECTOR_NAME_TECHNICAL. Each
 * countdown lives in its own numbered subkey, Countdown_0, Countdown_1 and so on. Reading walks
 * those numbers up to the first gap. Writing rewrites them in list order and then deletes
 * higher-numbered leftovers, so the next read returns exactly the list that was written. One
 * shared instance keeps the key open for its whole lifetime, and IsConfigFileActive always reports
 * false.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace CountdownConnector
{
    internal class ConnectorSettings : IConnectorSettings
    {
        private static ConnectorSettings? INSTANCE;
        private RegistryKey _registryKey;

        /// <summary>
        /// CreateSubKey opens the key if it exists and creates it otherwise, so the constructor
        /// also works on a first run with no settings.
        /// </summary>
        private ConnectorSettings()
        {
            var appPath = $"Software\\{Defines.WhitelabelCompanyNameShort}\\{PluginImpl.CONNECTOR_NAME_TECHNICAL}";
            _registryKey = Registry.CurrentUser.CreateSubKey(appPath);
        }

        /// <summary>
        /// Releases the registry handle when the shared instance is collected.
        /// </summary>
        ~ConnectorSettings()
        {
            _registryKey.Close();
        }

        /// <summary>
        /// Creates the instance on the first call; every later call returns the same object and the
        /// same open key.
        /// </summary>
        public static ConnectorSettings getInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new ConnectorSettings();
            }
            return INSTANCE;
        }

        public bool IsConfigFileActive()
        {
            return false;
        }

        /// <summary>
        /// Stops at the first missing index, so a gap hides every later section; with Countdown_0,
        /// Countdown_1 and Countdown_3 present, only two configs come back. Absent values fall back
        /// to a new random Guid, the default message, disabled, and 300 seconds.
        /// </summary>
        public List<CountdownConfig> GetCountdownConfigs()
        {
            List<CountdownConfig> countdowns = new List<CountdownConfig>();
            int sectionCounter = 0;
            while (true)
            {
                var countdownSection = _registryKey.OpenSubKey($"Countdown_{sectionCounter++}");
                if (countdownSection == null)
                {
                    break;
                }

                var config = new CountdownConfig();
                config.Guid = (string)countdownSection.GetValue("Guid", Guid.NewGuid().ToString());
                config.Text = (string)countdownSection.GetValue("Text", "Ihr Gespräch dauert bereits {0} Minuten.");
                config.Enabled = (int)countdownSection.GetValue("Enabled", 0) > 0;
                // The DWord written by SetCountdownConfigs comes back as an int, so it is unboxed
                // as int before the conversion to uint.
                config.CountdownSeconds = (uint)((int)countdownSection.GetValue("CountdownSeconds", 300));
                countdowns.Add(config);
            }
            return countdowns;
        }

        /// <summary>
        /// A null list leaves the registry unchanged. List position i is written to Countdown_i, so
        /// the list order decides the numbering that GetCountdownConfigs reads back.
        /// </summary>
        public void SetCountdownConfigs(List<CountdownConfig> configs)
        {
            if (configs == null)
            {
                return;
            }
            for (int i = 0; i < configs.Count; i++)
            {
                var this_countdown = configs[i];
                RegistryKey subKeyName = _registryKey.CreateSubKey("Countdown_" + i);
                // A config without a Guid gets a freshly generated one in storage.
                subKeyName.SetValue("Guid", this_countdown.Guid == null ? Guid.NewGuid().ToString() : this_countdown.Guid);
                subKeyName.SetValue("Text", this_countdown?.Text ?? string.Empty);
                subKeyName.SetValue("Enabled", this_countdown?.Enabled == true ? 1 : 0, RegistryValueKind.DWord);
                subKeyName.SetValue("CountdownSeconds", (uint)(this_countdown != null ? this_countdown.CountdownSeconds : 0), RegistryValueKind.DWord);
            }
            // Deletes subkeys from index configs.Count upward until one is missing; shrinking from
            // 4 configs to 2 deletes Countdown_2 and Countdown_3, then stops at Countdown_4.
            for (int i = configs.Count; ; i++)
            {
                // The using block closes the probe handle before the subtree is deleted.
                using (var staleKey = _registryKey.OpenSubKey("Countdown_" + i))
                {
                    if (staleKey == null)
                    {
                        break;
                    }
                }
                _registryKey.DeleteSubKeyTree("Countdown_" + i);
            }
        }

        /// <summary>
        /// A null value removes the named value, and any error from that deletion, such as the
        /// value not existing, is swallowed; a non-null value is written as a string.
        /// </summary>
        private void setStringValue(string key, string value)
        {
            if (value == null)
            {
                try
                {
                    this._registryKey.DeleteValue(key);
                }
                catch
                {
                }
            }
            else
            {
                this._registryKey.SetValue(key, value);
            }
        }

    }
}
