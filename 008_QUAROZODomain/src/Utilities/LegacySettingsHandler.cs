/*
 * Reads and then erases the per-user configuration of a legacy client, held in the registry and in
 * folders under the user profile. BackupSettings opens keys in the current user's hive and copies
 * connector flags, connector values, contact sources, audio profiles and redirect profiles into
 * the fields of one shared instance. The Get methods then filter the stored contact sources by
 * their name label. The static PurgeLocalLegacyClientSettings deletes registry values, subkeys,
 * folders and files, including the keys BackupSettings reads, so reading has to come first for
 * those values to be kept. Each step sits in its own try block, so one failure leaves only that
 * setting unread or that item in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Utilities;


namespace QUAROZO.Domain.Utilities
{
    /// <summary>
    /// Holds what BackupSettings read, for later callers on the same instance; callers reach it
    /// through Instance, since the constructor is private.
    /// </summary>
    public class LegacySettingsHandler
    {
       /// <summary>
       /// Null until BackupSettings finds the URL connector key; it is also left null when a cast
       /// in that block throws.
       /// </summary>
       internal UrlEventConnectorSetting _urlEventConnectorSetting;
       /// <summary>
       /// Filled from the webhook connector key; null when that key is absent or a read from it
       /// throws.
       /// </summary>
       internal SilentUrlEventConnectorSetting _silentUrlEventConnectorSetting;
       /// <summary>
       /// Null unless the ODBC connector key exists and every value in it reads as a string or
       /// null.
       /// </summary>
       internal OdbcEventConnectorSetting _odbcEventConnectorSetting;
       /// <summary>
       /// Set only when its connector key exists; otherwise it keeps its prior value, which is null
       /// on a fresh instance.
       /// </summary>
       internal TANSSEventConnectorSetting _tanssEventConnectorSettingSetting;
       /// <summary>
       /// Replaced as a whole by the value list under the client's root key; ClearSettings empties
       /// it, but it leaves the three lists and the connector fields untouched.
       /// </summary>
       internal Dictionary<string, object> _settings = new();
       /// <summary>
       /// BackupSettings appends to this list and never clears it, so a second call adds a second
       /// copy of each source it can read.
       /// </summary>
       public List<ContactSourceReplicationSetting> _contactSourceReplicationSettings = [];
       /// <summary>
       /// Appended to once per audio profile subkey whose reads and casts succeed.
       /// </summary>
       public List<AudioProfileSetting> _audioProfileSettings = [];
       /// <summary>
       /// Appended to once per redirect profile subkey; a profile can be stored with Intern or
       /// Extern left null.
       /// </summary>
       public List<RedirectProfileSetting> _redirectProfileSettings = [];
        /// <summary>
        /// The logger is keyed by the declaring type, which is found through reflection on the
        /// static initializer.
        /// </summary>
        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Private, so instances come only through the Singleton&lt;T&gt; access in Instance.
        /// </summary>
        private LegacySettingsHandler()
        {
        }

        /// <summary>
        /// Returns the object exposed by Singleton&lt;LegacySettingsHandler&gt;.Instance, so
        /// BackupSettings and the Get methods share one set of fields.
        /// </summary>
        public static LegacySettingsHandler Instance()
        {
            return Singleton<LegacySettingsHandler>.Instance;
        }

        /// <summary>
        /// Static, so it touches no instance fields; anything still wanted must be read by
        /// BackupSettings before this runs.
        /// </summary>
        public static void PurgeLocalLegacyClientSettings()
        {
            log.Info("Purging legacy client settings");
            
            // Each try here guards one target, so a missing key or locked folder only skips that
            // target and the next step still runs.
            try 
            {
                // Clears the values directly under the client's root key, except the one naming
                // the current login profile.
                var regValueListLoginProfiles = RegistryUtils.GetValueList(@"Software\Quarolin\TeamSIP 2go\");
                foreach (var regValue in regValueListLoginProfiles)
                {
                    // The comparison is exact and case-sensitive; a value named
                    // "CurrentLoginProfile" would be deleted.
                    if (regValue.Key != "currentLoginProfile")
                        RegistryUtils.DeleteRegistryValue(@"Software\Quarolin\TeamSIP 2go\", regValue.Key);
                }
            }
            catch (Exception ex)
            {
            }

            try
            {
                // Lists the subkeys of the login profile key, one per profile.
                var regKeyListLoginProfiles = RegistryUtils.GetKeyList(@"Software\Quarolin\TeamSIP 2go\\NET\LoginProfiles");
                foreach (var regKey in regKeyListLoginProfiles)
                {
                    // Subkeys whose names start with '#' are kept; for example "#default" stays
                    // and "office" is deleted.
                    if (!regKey.StartsWith('#'))
                        RegistryUtils.DeleteSubKey(@"Software\Quarolin\TeamSIP 2go\\NET\LoginProfiles", regKey);
                }
            }
            catch (Exception ex)
            {
            }

            try
            {
                // Recursive delete: the folder under My Documents goes with all of its contents,
                // and a missing folder throws into the empty catch.
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\TeamSIP 2go", true);
            }
            catch (Exception ex)
            {
            }

            try
            {
                // The messenger folder under My Documents goes the same way, recursively.
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\TeamSIP 2go Messenger", true);
            }
            catch (Exception ex)
            {
            }

            try
            {
                // Directory.GetFiles without a search option lists only files at the top level, so
                // subfolders and their files are left in place.
                var appDataFilesAll = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\QuaroLin\\TeamSIP 2go");
                foreach (var appFolderFile in appDataFilesAll)
                {
                    // Only the file name is compared, without its folder, so the test below
                    // depends only on the name.
                    var fi = new FileInfo(appFolderFile).Name;
                    // Lowercasing makes the keep list case-insensitive: "Client.LOG" becomes
                    // "client.log" and is kept.
                    fi = fi.ToLower();
                    // Only the five log names are kept. For example, "settings.xml" is deleted,
                    // while "sip.log.1" stays. A File.Delete that throws ends the loop, and the
                    // files after it remain.
                    if (fi != "client.log" && fi != "sip.log" && fi != "client.log.1" && fi != "sip.log.1" && fi != "outlookaddin.log")
                        File.Delete(appFolderFile);
                }
            }
            catch (Exception ex)
            {
            }

            try
            {
                // Recursively deletes the im folder under the roaming application data folder.
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\QuaroLin\\TeamSIP 2go\\im", true);
            }
            catch (Exception)
            {
            }
            
            // The next three blocks empty each connector key value by value, while the keys
            // themselves remain.
            try
            {
                var regValueListUrlEventConnector = RegistryUtils.GetValueList(@"Software\Quarolin\\URLEventConnector");
                foreach (var regValue in regValueListUrlEventConnector)
                {
                    // A delete that throws ends this loop, so the values after it in the list stay
                    // in place.
                    RegistryUtils.DeleteRegistryValue(@"Software\Quarolin\\URLEventConnector", regValue.Key);
                }
            }
            catch (Exception ex)
            {
            }
            
            try
            {
                var regValueListTanssEventConnector = RegistryUtils.GetValueList(@"Software\Quarolin\\TANSSEventConnector");
                foreach (var regValue in regValueListTanssEventConnector)
                {
                    RegistryUtils.DeleteRegistryValue(@"Software\Quarolin\\TANSSEventConnector", regValue.Key);
                }
            }
            catch (Exception ex)
            {
            }

            try
            {
                var regValueListOdbcEventConnector = RegistryUtils.GetValueList(@"Software\Quarolin\\OdbcEventConnector");
                foreach (var regValue in regValueListOdbcEventConnector)
                {
                    RegistryUtils.DeleteRegistryValue(@"Software\Quarolin\\OdbcEventConnector", regValue.Key);
                }
            }
            catch (Exception ex)
            {
            }

            try
            {
                // The seven subkeys deleted here are named relative to the client's root key; each
                // is tried alone, so a missing one does not stop the rest.
                RegistryUtils.DeleteSubKey(@"Software\Quarolin\TeamSIP 2go\", "ContactRepository");
            }
            catch (Exception ex)
            {
            }
            try
            {
                RegistryUtils.DeleteSubKey(@"Software\Quarolin\TeamSIP 2go\", "HotKeys");
            }
            catch (Exception ex)
            {
            }
            try
            {
                RegistryUtils.DeleteSubKey(@"Software\Quarolin\TeamSIP 2go\", "IMAwayMessages");
            }
            catch (Exception ex)
            {
            }
            try
            {
                RegistryUtils.DeleteSubKey(@"Software\Quarolin\TeamSIP 2go\", "SpeedDials");
            }
            catch (Exception ex)
            {
            }
            try
            {
                RegistryUtils.DeleteSubKey(@"Software\Quarolin\TeamSIP 2go\", "Connectors");
            }
            catch (Exception ex)
            {
            }
            try
            {
                RegistryUtils.DeleteSubKey(@"Software\Quarolin\TeamSIP 2go\", "AudioProfiles");
            }
            catch (Exception ex)
            {
            }
            try
            {
                RegistryUtils.DeleteSubKey(@"Software\Quarolin\TeamSIP 2go\", "RedirectProfiles");
            }
            catch (Exception ex)
            {
            }
            try
            {
                RegistryUtils.DeleteSubKey(@"Software\Quarolin\TeamSIP 2go\", "Accounts");
            }
            catch (Exception ex)
            {
            }
            try
            {
                RegistryUtils.DeleteSubKey(@"Software\Quarolin\TeamSIP 2go\", "Admin");
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Fills the fields from the current user's hive in five independent blocks: connector
        /// flags and values, contact sources, audio profiles, and redirect profiles. An exception
        /// ends only the block it occurs in.
        /// </summary>
        public void BackupSettings()
        {
            try
            {
                // Assigned inside the try, so a failing read keeps the earlier dictionary instead
                // of replacing it.
                _settings = RegistryUtils.GetValueList(@"Software\Quarolin\TeamSIP 2go\");
            }
            catch(Exception ex)
            {
            }
            
            try
            {
                // Each connector block reads its own active flag from the shared Event key, and
                // the flag stays false when that key is absent.
                var urlEventConnector = false;
                using var regkeyConnectors = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\\TeamSIP 2go\Connectors\Event");
                if (regkeyConnectors != null)
                {
                    // The connector counts as active only when the value is the exact string "1";
                    // a missing value gives false, while a value that is not a string makes the
                    // cast throw and skips the whole block.
                    urlEventConnector = (String?)RegistryUtils.ReadValue(regkeyConnectors, "URLEventConnector.Class") == "1";
                }
                
                using var regkeyUrlEventConnector = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\\URLEventConnector");
                // The settings record is built only when the connector's own key exists, and it is
                // built even when the active flag is false.
                if (regkeyUrlEventConnector != null)
                {
                    // The values are passed as raw strings without parsing; durations and the
                    // "onlyExtern" flags stay text for the consumer to interpret.
                    _urlEventConnectorSetting = new UrlEventConnectorSetting(
                        urlEventConnector,
                        (string)RegistryUtils.ReadValue(regkeyUrlEventConnector, "cleared"),
                        (string)RegistryUtils.ReadValue(regkeyUrlEventConnector, "established"),
                        (string)RegistryUtils.ReadValue(regkeyUrlEventConnector, "incoming"),
                        (string)RegistryUtils.ReadValue(regkeyUrlEventConnector, "missed"),
                        (string)RegistryUtils.ReadValue(regkeyUrlEventConnector, "outgoing"),
                        (string)RegistryUtils.ReadValue(regkeyUrlEventConnector, "minimumDuration"),
                        (string)RegistryUtils.ReadValue(regkeyUrlEventConnector, "numberFormat"),
                        (string)RegistryUtils.ReadValue(regkeyUrlEventConnector, "onlyExternOutgoing"),
                        (string)RegistryUtils.ReadValue(regkeyUrlEventConnector, "onlyExternMissed"),
                        (string)RegistryUtils.ReadValue(regkeyUrlEventConnector, "onlyExternIncoming"),
                        (string)RegistryUtils.ReadValue(regkeyUrlEventConnector, "onlyExternEstablished"),
                        (string)RegistryUtils.ReadValue(regkeyUrlEventConnector, "onlyExternCleared"));
                }
            }
            catch(Exception ex)
            {
            }
            
            try
            {
                // Same flag and key pattern as the URL connector, with two extra values for user
                // name and user number.
                var silentUrlEventConnector = false;
                using var regkeyConnectors = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\\TeamSIP 2go\Connectors\Event");
                if (regkeyConnectors != null)
                {
                    // The flag comes from "WebhookEventConnector.Class", which is the same key
                    // name read below for this record.
                    silentUrlEventConnector = (String?)RegistryUtils.ReadValue(regkeyConnectors, "WebhookEventConnector.Class") == "1";
                }
                
                using var regkeySilentUrlEventConnector = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\\WebhookEventConnector");
                if (regkeySilentUrlEventConnector != null)
                {
                    _silentUrlEventConnectorSetting = new SilentUrlEventConnectorSetting(
                        silentUrlEventConnector,
                        (string)RegistryUtils.ReadValue(regkeySilentUrlEventConnector, "cleared"),
                        (string)RegistryUtils.ReadValue(regkeySilentUrlEventConnector, "established"),
                        (string)RegistryUtils.ReadValue(regkeySilentUrlEventConnector, "incoming"),
                        (string)RegistryUtils.ReadValue(regkeySilentUrlEventConnector, "missed"),
                        (string)RegistryUtils.ReadValue(regkeySilentUrlEventConnector, "outgoing"),
                        (string)RegistryUtils.ReadValue(regkeySilentUrlEventConnector, "minimumDuration"),
                        (string)RegistryUtils.ReadValue(regkeySilentUrlEventConnector, "numberFormat"),
                        (string)RegistryUtils.ReadValue(regkeySilentUrlEventConnector, "onlyExternOutgoing"),
                        (string)RegistryUtils.ReadValue(regkeySilentUrlEventConnector, "onlyExternMissed"),
                        (string)RegistryUtils.ReadValue(regkeySilentUrlEventConnector, "onlyExternIncoming"),
                        (string)RegistryUtils.ReadValue(regkeySilentUrlEventConnector, "onlyExternEstablished"),
                        (string)RegistryUtils.ReadValue(regkeySilentUrlEventConnector, "onlyExternCleared"),
                        (string)RegistryUtils.ReadValue(regkeySilentUrlEventConnector, "userName"),
                        (string)RegistryUtils.ReadValue(regkeySilentUrlEventConnector, "userNumber"));
                }
            }
            catch(Exception ex)
            {
            }
            
            try
            {
                // This flag follows the same rule as the others: true only for the string "1".
                var tanssEventConnector = false;
                using var regkeyConnectors = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\\TeamSIP 2go\Connectors\Event");
                if (regkeyConnectors != null)
                {
                    tanssEventConnector = (String?)RegistryUtils.ReadValue(regkeyConnectors, "TANSSEventConnector.Class") == "1";
                }
                
                using var regkeyTanssEventConnector = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\\TANSSEventConnector");
                if (regkeyTanssEventConnector != null)
                {
                    // The record takes four strings, stored under their registry names as they
                    // are.
                    _tanssEventConnectorSettingSetting = new TANSSEventConnectorSetting(
                        tanssEventConnector,
                        (string)RegistryUtils.ReadValue(regkeyTanssEventConnector, "mitarbeiterID"),
                        (string)RegistryUtils.ReadValue(regkeyTanssEventConnector, "numberFormat"),
                        (string)RegistryUtils.ReadValue(regkeyTanssEventConnector, "tanssUrl"),
                        (string)RegistryUtils.ReadValue(regkeyTanssEventConnector, "tlsVersion"));
                }
            }
            catch(Exception ex)
            {
            }
            
            try
            {
                var odbcEventConnector = false;
                using var regkeyConnectors = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\\TeamSIP 2go\Connectors\Event");
                if (regkeyConnectors != null)
                {
                    // An ODBC flag read fails the same way as the other flags, and when it does
                    // the ODBC record stays unset.
                    odbcEventConnector = (String?)RegistryUtils.ReadValue(regkeyConnectors, "OdbcEventConnector.Class") == "1";
                }
                
                using var regkeyOdbcEventConnector = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\\OdbcEventConnector");
                if (regkeyOdbcEventConnector != null)
                {
                    // The seven values hold event and call names plus the data source and number
                    // format, all kept as strings.
                    _odbcEventConnectorSetting = new OdbcEventConnectorSetting(
                        odbcEventConnector,
                        (string)RegistryUtils.ReadValue(regkeyOdbcEventConnector, "cancelledRinging"),
                        (string)RegistryUtils.ReadValue(regkeyOdbcEventConnector, "clearedCall"),
                        (string)RegistryUtils.ReadValue(regkeyOdbcEventConnector, "dataSource"),
                        (string)RegistryUtils.ReadValue(regkeyOdbcEventConnector, "establishedCall"),
                        (string)RegistryUtils.ReadValue(regkeyOdbcEventConnector, "incomingCall"),
                        (string)RegistryUtils.ReadValue(regkeyOdbcEventConnector, "numberFormat"),
                        (string)RegistryUtils.ReadValue(regkeyOdbcEventConnector, "outgoingCall"));
                }
            }
            catch(Exception ex)
            {
            }
            
            // Each subkey of Sources is one contact source; an exception outside the inner try
            // ends the loop for all sources after it.
            try
            {
                var regKeyListContactRepository = RegistryUtils.GetKeyList(@"Software\Quarolin\TeamSIP 2go\\ContactRepository\Sources");
                foreach (var regKey in regKeyListContactRepository)
                {
                    using var regkeyGalKeys = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\TeamSIP 2go\\ContactRepository\Sources\" + regKey);
                    // A subkey that cannot be opened is passed over silently.
                    if (regkeyGalKeys != null)
                    {
                        // Empty unless the source has an id and one of the two recognised labels,
                        // so other sources carry an empty connector settings dictionary.
                        var replicatorSettings = new Dictionary<string, object>();
                        string connectorId = string.Empty;
                        // Read outside the per-source try, so a non-string id ends the whole loop
                        // instead of skipping one source.
                        string valueId = (String?)RegistryUtils.ReadValue(regkeyGalKeys, "id");
                        if (!string.IsNullOrEmpty(valueId))
                        {
                            // The label decides which connector key holds the extra settings. Only
                            // the ODBC and Outlook labels map to a key; any other name leaves
                            // connectorId empty.
                            if ((String?)RegistryUtils.ReadValue(regkeyGalKeys, "name") == "LABEL_ODBC_CONNECTOR")
                            {
                                connectorId = "OdbcConnector";
                            }
                            else if ((String?)RegistryUtils.ReadValue(regkeyGalKeys, "name") == "LABEL_OUTLOOK_CONNECTOR")
                            {
                                connectorId = "OutlookConnector";
                            }
                            if (!string.IsNullOrEmpty(connectorId))
                            {
                                // Example: name "LABEL_ODBC_CONNECTOR" with id "7" reads the
                                // values under the OdbcConnector\7 key.
                                replicatorSettings = RegistryUtils.GetValueList($@"Software\Quarolin\\{connectorId}\{valueId}");
                            }
                        }

                        // A casting (Int32) throws when the value is missing or not a DWORD, which
                        // drops only this source; the loop goes on with the next one.
                        try
                        {
                        // The three boolean fields are true only for the exact lowercase string
                        // "true", so "True" or "1" reads as false.
                        _contactSourceReplicationSettings.Add(
                                new ContactSourceReplicationSetting
                                (
                                 (String?)RegistryUtils.ReadValue(regkeyGalKeys, "active") == "true",
                                 (String?)RegistryUtils.ReadValue(regkeyGalKeys, "connection"),
                                 (String?)RegistryUtils.ReadValue(regkeyGalKeys, "description"),
                                 (String?)RegistryUtils.ReadValue(regkeyGalKeys,"disableReplication")  ==  "true",
                                 (String?)RegistryUtils.ReadValue(regkeyGalKeys, "id"),
                                 (Int32)RegistryUtils.ReadValue(regkeyGalKeys, "lastRun"),
                                 (String?)RegistryUtils.ReadValue(regkeyGalKeys, "name"),
                                 (Int32)RegistryUtils.ReadValue(regkeyGalKeys, "replicationCyclicUnit"),
                                 (Int32)RegistryUtils.ReadValue(regkeyGalKeys, "replicationCyclicValue"),
                                 (String?)RegistryUtils.ReadValue(regkeyGalKeys,"replicationRunning")  ==  "true",
                                 (Int32)RegistryUtils.ReadValue(regkeyGalKeys, "replicationSchedule"),
                                 (Int32)RegistryUtils.ReadValue(regkeyGalKeys, "sortIndex"),
                                 (Int32)RegistryUtils.ReadValue(regkeyGalKeys, "type"),
                                 replicatorSettings
                                )
                            );
                        }
                        catch (Exception ex)
                        {
                            // Only the message and the subkey name are logged, and then the loop
                            // moves on.
                            log.Info($"Skipping contact source {regKey}: {ex.Message}");
                        }
                    }
                }
            }
            catch(Exception ex)
            {
            }
            try
            {
                // Each subkey name becomes the profile's Name.
                var regKeyListAudioProfiles = RegistryUtils.GetKeyList(@"Software\Quarolin\TeamSIP 2go\\AudioProfiles");
                foreach (var regKey in regKeyListAudioProfiles)
                {
                    using var regkeyAudioProfileKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\TeamSIP 2go\\AudioProfiles\" + regKey);
                    if (regkeyAudioProfileKey != null)
                    {
                        // The Int32 volume casts throw on a missing or non-DWORD value, which
                        // drops only this audio profile; the loop goes on with the next one.
                        try
                        {
                        // The headset fields stay strings as read; only the three volumes are
                        // unboxed as int.
                        _audioProfileSettings.Add(
                            new AudioProfileSetting
                            (
                             regKey,
                             (String?)RegistryUtils.ReadValue(regkeyAudioProfileKey, "audioPlayingDevice"),
                             (String?)RegistryUtils.ReadValue(regkeyAudioProfileKey, "audioRecordingDevice"),
                             (String?)RegistryUtils.ReadValue(regkeyAudioProfileKey, "disableHeadsetIntegration"),
                             (String?)RegistryUtils.ReadValue(regkeyAudioProfileKey, "headsetIntegrationAutoDetect"),
                             (String?)RegistryUtils.ReadValue(regkeyAudioProfileKey, "headsetIntegrationManualVendor"),
                             (String?)RegistryUtils.ReadValue(regkeyAudioProfileKey, "ringtonePlayingDevice"),
                             (Int32)RegistryUtils.ReadValue(regkeyAudioProfileKey, "playingVolume"),
                             (Int32)RegistryUtils.ReadValue(regkeyAudioProfileKey, "recordingVolume"),
                             (Int32)RegistryUtils.ReadValue(regkeyAudioProfileKey, "ringtoneVolume")
                            )
                        );
                        }
                        catch (Exception ex)
                        {
                            // A skipped profile leaves no trace in _audioProfileSettings apart
                            // from this log line.
                            log.Info($"Skipping audio profile {regKey}: {ex.Message}");
                        }
                    }
                }
            }
            catch(Exception ex)
            {
            }
            try
            {
                var regKeyListRedirectProfiles = RegistryUtils.GetKeyList(@"Software\Quarolin\TeamSIP 2go\\RedirectProfiles");
                foreach (var regKey in regKeyListRedirectProfiles)
                {
                    // The try covers key opening, reading and the add, so any failure drops only
                    // this redirect profile.
                    try
                    {
                    // Created before either subkey is read, so a profile missing both the intern
                    // and extern subkeys is still added, with just its Name.
                    var redirectProfile = new RedirectProfileSetting { Name = regKey };
                    using var regkeyRedirectProfileKeyInternal = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\TeamSIP 2go\\RedirectProfiles\" + regKey + @"\intern");
                    // Intern stays null when there is no intern subkey.
                    if (regkeyRedirectProfileKeyInternal != null)
                    {
                        // A cast failure here leaves this profile unadded and moves on to the next,
                        // because the add comes only after both directions are read.
                        redirectProfile.Intern =
                            new RedirectProfileData
                            (
                             (string?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyInternal, "additionalNumber"),
                             (string?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyInternal, "targetNumberUnaccessible"),
                             (string?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyInternal, "targetNumberBusy"),
                             (Int32)RegistryUtils.ReadValue(regkeyRedirectProfileKeyInternal, "unaccessibleSeconds"),
                             (String?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyInternal, "busy") == "true",
                             (String?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyInternal, "ringAdditionalNumber") == "true",
                             (String?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyInternal, "unaccessible") == "true",
                             (String?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyInternal, "voicemailBusy") == "true",
                             (String?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyInternal, "voicemailUnaccessible") == "true"
                            );
                    }
                    
                    using var regkeyRedirectProfileKeyExternal = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\TeamSIP 2go\\RedirectProfiles\" + regKey + @"\extern");
                    // Read the same way as intern; when the extern subkey is absent, Extern stays
                    // null.
                    if (regkeyRedirectProfileKeyExternal != null)
                    {
                        redirectProfile.Extern =
                            new RedirectProfileData
                            (
                             (string?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyExternal, "additionalNumber"),
                             (string?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyExternal, "targetNumberUnaccessible"),
                             (string?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyExternal, "targetNumberBusy"),
                             (Int32)RegistryUtils.ReadValue(regkeyRedirectProfileKeyExternal, "unaccessibleSeconds"),
                             (String?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyExternal, "busy") == "true",
                             (String?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyExternal, "ringAdditionalNumber") == "true",
                             (String?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyExternal, "unaccessible") == "true",
                             (String?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyExternal, "voicemailBusy") == "true",
                             (String?)RegistryUtils.ReadValue(regkeyRedirectProfileKeyExternal, "voicemailUnaccessible") == "true"
                            );
                    }
                    
                    // Reached only when both directions read without throwing.
                    _redirectProfileSettings.Add(redirectProfile);
                    }
                    catch (Exception ex)
                    {
                        log.Info($"Skipping redirect profile {regKey}: {ex.Message}");
                    }
                }

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Empties only the root value dictionary; the connector fields and the three lists keep
        /// what BackupSettings stored.
        /// </summary>
        public void ClearSettings()
        {
            _settings.Clear();
        }

        /// <summary>
        /// Returns the first source with the global label, or null when none matches or
        /// BackupSettings has not filled the list.
        /// </summary>
        public ContactSourceReplicationSetting GetGlobalPhonebookSettings()
        {
            return _contactSourceReplicationSettings.FirstOrDefault(c => c.name == "LABEL_TEAMSERVERGLOBAL_CONNECTOR");
        }
        
        /// <summary>
        /// Same lookup for the private label: the first match or null.
        /// </summary>
        public ContactSourceReplicationSetting GetPrivatePhonebookSettings()
        {
            return _contactSourceReplicationSettings.FirstOrDefault(c => c.name == "LABEL_TEAMSERVERPRIVATE_CONNECTOR");
        }
        
        /// <summary>
        /// Unlike the single-entry lookups, this returns every matching source in list order, or an
        /// empty list when none match.
        /// </summary>
        public List<ContactSourceReplicationSetting> GetOutlookSettings()
        {
            return _contactSourceReplicationSettings.Where(c => c.name == "LABEL_OUTLOOK_CONNECTOR").ToList();
        }
        
        /// <summary>
        /// Returns a new list on each call, so changing it leaves the stored sources unchanged.
        /// </summary>
        public List<ContactSourceReplicationSetting> GetOdbcSettings()
        {
            return _contactSourceReplicationSettings.Where(c => c.name == "LABEL_ODBC_CONNECTOR").ToList();
        }

        /// <summary>
        /// active is the parsed flag from the Event key; the other members are the connector's
        /// values as read.
        /// </summary>
        public record UrlEventConnectorSetting(
            bool active,
            string Cleared,
            string Established,
            string Incoming,
            string Missed,
            string Outgoing,
            string MinimumDuration,
            string NumberFormat,
            string OnlyExternOutgoing,
            string OnlyExternMissed,
            string OnlyExternIncoming,
            string OnlyExternEstablished,
            string OnlyExternCleared);
        /// <summary>
        /// The same shape as UrlEventConnectorSetting, plus Username and Usernumber read from
        /// "userName" and "userNumber".
        /// </summary>
        public record SilentUrlEventConnectorSetting(
            bool active,
            string Cleared,
            string Established,
            string Incoming,
            string Missed,
            string Outgoing,
            string MinimumDuration,
            string NumberFormat,
            string OnlyExternOutgoing,
            string OnlyExternMissed,
            string OnlyExternIncoming,
            string OnlyExternEstablished,
            string OnlyExternCleared,
            string Username,
            string Usernumber);
        /// <summary>
        /// The members follow the order of the constructor call in BackupSettings, so positional
        /// construction depends on that order.
        /// </summary>
        public record OdbcEventConnectorSetting(
            bool active,
            string CancelledRinging,
            string ClearedCall,
            string DataSource,
            string EstablishedCall,
            string IncomingCall,
            string NumberFormat,
            string OutgoingCall);

        /// <summary>
        /// The members take the values read from "mitarbeiterID", "numberFormat", "tanssUrl" and
        /// "tlsVersion", in that order.
        /// </summary>
        public record TANSSEventConnectorSetting(
            bool active,
            string MitarbeiterID,
            string NumberFormat,
            string TanssUrl,
            string TlsVersion);
        
        /// <summary>
        /// The booleans come from string comparisons, while the int members come from unboxing
        /// casts; connectorSettings is empty for sources without a recognised label and id.
        /// </summary>
        public record ContactSourceReplicationSetting(
            bool active,
            string connection,
            string description,
            bool disableReplication,
            string id,
            int lastRun,
            string name,
            int replicationCyclicUnit,
            int replicationCyclicValue,
            bool replicationRunning,
            int replicationSchedule,
            int sortIndex,
            int type,
            Dictionary<string, object> connectorSettings);
        
        /// <summary>
        /// Name is the registry subkey name and not a stored value.
        /// </summary>
        public record AudioProfileSetting(
            string Name,
            string AudioPlayingDevice,
            string AudioRecordingDevice,
            string DisableHeadsetIntegration,
            string HeadsetIntegrationAutoDetect,
            string HeadsetIntegrationManualVendor,
            string RingtonePlayingDevice,
            int PlayingVolume,
            int RecordingVolume,
            int RingtoneVolume);
        
        /// <summary>
        /// A mutable class rather than a record, so BackupSettings can set Intern and Extern after
        /// construction as each subkey is found.
        /// </summary>
        public class RedirectProfileSetting
        {
            public string Name { get; set; }
            /// <summary>
            /// Null when the profile has no intern subkey.
            /// </summary>
            public RedirectProfileData? Intern { get; set; }
            /// <summary>
            /// Null when the profile has no extern subkey.
            /// </summary>
            public RedirectProfileData? Extern { get; set; }
        }
        
        /// <summary>
        /// One direction of a redirect profile: three optional numbers, a seconds count, and five
        /// flags that hold true only for the stored string "true".
        /// </summary>
        public record RedirectProfileData(
            string? AdditionalNumber,
            string? TargetNumberUnaccessible,
            string? TargetNumberBusy,
            int UnaccessibleSeconds,
            bool Busy,
            bool RingAdditionalNumber,
            bool Unaccessible,
            bool VoicemailBusy,
            bool VoicemailUnaccessible);
        
    }
}
