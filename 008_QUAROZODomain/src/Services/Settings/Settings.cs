/*
 * Keeps the client's settings in memory as key → Setting pairs, where each setting type supplies
 * its key, default value, value type and storage target through attributes. Initialize registers
 * every known type with its default and then overlays registry values. LoadUserSettingsAsync then
 * merges, in order, server-provisioned values, local-database values, legacy values and hotkeys.
 * It repairs derived values such as sound file paths, and finally writes everything back to the
 * local database in the background. Typed getters fall back to the attribute defaults. One static
 * semaphore guards the shared dictionaries. Values that cannot be stored directly are turned into
 * "**Type_[Prop:value]" strings and parsed back.
 */
using log4net;
using Microsoft.Win32;
using PhoneNumbers;
using QUAROZO.Domain.Models.Audio;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Models.Settings.Attributes;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Domain.Services.Rest;
using QUAROZO.Domain.Utilities;
using QUAROZO.Language;
using QUAROZO.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Serialization;
using static QUAROZO.Utilities.RegistryUtils;
using Application = System.Windows.Application;
using HotKey = QUAROZO.Domain.Models.Others.HotKey;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Setting = QUAROZO.Domain.Models.Settings.Setting;
using Type = System.Type;
using Localization = QUAROZO.Language.Localization;

namespace QUAROZO.Domain.Services.Settings
{
    /// <summary>
    /// The application singleton holds one instance; the static helpers below reach it through
    /// ApplicationBaseX.Instance().Settings rather than through this.
    /// </summary>
    public class Settings
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static with a count of one, so every instance shares it and it is not reentrant. A
        /// method that already holds it must not call SetValue, the getters or the other locking
        /// members, or the second Wait blocks forever.
        /// </summary>
        private static readonly SemaphoreSlim s_settingsListMutex = new SemaphoreSlim( 1, 1 ); // async wartende mutex
        /// <summary>
        /// Supplies the shutdown cancellation token for the server call, the configured default
        /// sound names, the audio device lookup and the first-run flags used after loading.
        /// </summary>
        private ApplicationBaseX _applicationBase;
        /// <summary>
        /// Current Setting for every key; filled with defaults by InitializeSetting, then
        /// overwritten by the registry, server and local-database loads and by SetValue.
        /// </summary>
        private Dictionary<string, Setting> _values = new Dictionary<string, Setting>();
        /// <summary>
        /// Hotkeys built from the second collection of the provisioning result, keyed by action;
        /// stays empty until LoadUserSettingsAsync has run.
        /// </summary>
        private Dictionary<HotKeyActionType, HotKey> _hotkeys = new Dictionary<HotKeyActionType, HotKey>();
        /// <summary>
        /// Maps each registered key back to its setting type, so raw keys from a load can be
        /// matched to attributes such as the store target and the value type. Only keys registered
        /// through InitializeSetting appear here.
        /// </summary>
        private Dictionary<string, Type> _settingTypeKeyMap = new Dictionary<string, Type>();
        public static int s_CtiSignalRinging = 1;
        public static int s_CtiSignalGui = 2;

        /// <summary>
        /// Only stores the application reference; nothing is registered or loaded until Initialize
        /// is called.
        /// </summary>
        public Settings( ApplicationBaseX applicationBase )
        {
            _applicationBase = applicationBase;
        }

        /// <summary>
        /// Blocks the calling thread until the shared semaphore is free; every call must be matched
        /// by one ReleaseMutex.
        /// </summary>
        private void WaitMutex( string id )
        {
            s_settingsListMutex.Wait();
        }

        /// <summary>
        /// Waits without blocking a thread, for async callers.
        /// </summary>
        private async Task WaitMutexAsync( string id )
        {
            await s_settingsListMutex.WaitAsync();
        }

        /// <summary>
        /// SemaphoreSlim has no thread affinity, so the release may happen on another thread than
        /// the wait, as LoadUserSettingsAsync does.
        /// </summary>
        private void ReleaseMutex( string id )
        {
            s_settingsListMutex.Release();
        }

        /// <summary>
        /// Registration has to come before LoadGlobalSettings. ProcessLoadedSettingsList overwrites
        /// a key only when it knows the key's type or the key is absent, and the type map is filled
        /// here.
        /// </summary>
        public void Initialize()
        {
            InitializeSetting( typeof( SettingWindowWidth ) );
            InitializeSetting( typeof( SettingWindowHeight ) );
            InitializeSetting( typeof( SettingWindowLeft ) );
            InitializeSetting( typeof( SettingWindowTop ) );
            InitializeSetting( typeof( SettingSaveWindowPositionAndSize ) );
            InitializeSetting( typeof( SettingMinimizeInsteadOfClose ) );
            InitializeSetting( typeof( SettingAutoSubscriptionWebphone ) );
            InitializeSetting( typeof( SettingAutoSubscriptionCustomer ) );
            InitializeSetting( typeof( SettingAutoSubscriptionAll ) );

            InitializeSetting( typeof( SettingScreenlockAutoAwayMessage ) );
            InitializeSetting( typeof( SettingScreenlockAutoAway ) );
            InitializeSetting( typeof( SettingIdleAutoAwayMessage ) );
            InitializeSetting( typeof( SettingStatusOnClose ) );
            InitializeSetting( typeof( SettingStatusOnCloseMessage ) );
            InitializeSetting( typeof( SettingStatusOnCloseStatus ) );
            InitializeSetting( typeof( SettingStatusOnStart ) );
            InitializeSetting( typeof( SettingStatusOnStartMessage ) );
            InitializeSetting( typeof( SettingIdleAutoAwayTime ) );
            InitializeSetting( typeof( SettingIdleAutoAway ) );
            InitializeSetting( typeof( SettingAutoOnPhone ) );
            InitializeSetting( typeof( SettingAudioRecordingDevice ) );
            InitializeSetting( typeof( SettingAudioPlaybackDevice ) );
            InitializeSetting( typeof( SettingAudioRingtoneDevice ) );
            InitializeSetting( typeof( SettingNotifySoundFile ) );
            InitializeSetting( typeof( SettingPlayNotifySound ) );
            InitializeSetting( typeof( SettingLogChatLib ) );
            InitializeSetting( typeof( SettingPepDefaultMessages ) );
            InitializeSetting( typeof( SettingDisplayButtonVerlauf ) );
            InitializeSetting( typeof( SettingEnableSRTP ) );
            InitializeSetting( typeof( SettingShowSRTPSetting ) );
            InitializeSetting( typeof( SettingPreventCallWaiting ) );
            InitializeSetting( typeof( SettingSignalBusyNumberInput ) );
            InitializeSetting( typeof( SettingTaskbarFlashing ) );
            InitializeSetting( typeof( SettingPreventCallNotificationWindow ) );
            InitializeSetting( typeof( SettingExtendedSpeedDialTooltipInfo ) );
            InitializeSetting( typeof( SettingDisableRingingVMplayer ) );
            InitializeSetting( typeof( SettingSignalBusyVMplayer ) );
            InitializeSetting( typeof( SettingDeactivateCallRecordings ) );
            InitializeSetting( typeof( SettingActivateCallRecordingAnnouncement ) );
            InitializeSetting( typeof( SettingCallRecordingsAnnouncementStartFile ) );
            InitializeSetting( typeof( SettingCallRecordingsAnnouncementEndFile ) );
            InitializeSetting( typeof( SettingCallRecordingsFolder ) );
            InitializeSetting( typeof( SettingTimeCallhistoryItems ) );
            InitializeSetting( typeof( SettingNumCallhistoryItems ) );
            InitializeSetting( typeof( SettingCallhistoryFilter ) );
            InitializeSetting( typeof( SettingMaxInternLength ) );
            InitializeSetting( typeof( SettingIpTranslationMode ) );
            InitializeSetting( typeof( SettingStunServer ) );
            InitializeSetting( typeof( SettingSipLoglevel ) );
            InitializeSetting( typeof( SettingVideoFramesPerSecond ) );
            InitializeSetting( typeof( SettingVideoBitrate ) );
            InitializeSetting( typeof( SettingUseManualSipPort ) );
            InitializeSetting( typeof( SettingManualSipPort ) );
            InitializeSetting( typeof( SettingUseManualListenerPort ) );
            InitializeSetting( typeof( SettingManualListenerPort ) );
            InitializeSetting( typeof( SettingTimeToReRegister ) );
            InitializeSetting( typeof( SettingConnectionType ) );
            InitializeSetting( typeof( SettingUseSipProxy ) );
            InitializeSetting( typeof( SettingSipProxyAddress ) );
            InitializeSetting( typeof( SettingSipProxyPort ) );
            InitializeSetting( typeof( SettingUseManualRtpPorts ) );
            InitializeSetting( typeof( SettingRtpPortFrom ) );
            InitializeSetting( typeof( SettingRtpPortTo ) );
            InitializeSetting( typeof( SettingEnableVideo ) );
            InitializeSetting( typeof( SettingVideoAutoTransmit ) );
            InitializeSetting( typeof( SettingVideoAutoReceive ) );
            InitializeSetting( typeof( SettingEnableSipNameUTF8Decoding ) );
            InitializeSetting( typeof( SettingAudioCodecs ) );
            InitializeSetting( typeof( SettingIsCti ) );
            InitializeSetting( typeof( SettingCtiDevice ) );
            InitializeSetting( typeof( SettingCtiSignal ) );
            InitializeSetting( typeof( SettingAnswerCtiCall ) );
            InitializeSetting( typeof( SettingDisplayCtiInCall ) );
            InitializeSetting( typeof( SettingPickupPrefix ) );
            InitializeSetting( typeof( SettingOfflineMessageTimestamp ) );
            InitializeSetting( typeof( SettingContactsFulltextSearch ) );
            InitializeSetting( typeof( SettingSupportEmailAddress ) );
            InitializeSetting( typeof( SettingSupportEmailName ) );
            InitializeSetting( typeof( SettingLogoSource ) );
            InitializeSetting( typeof( SettingLogoUrl ) );
            InitializeSetting( typeof( SettingCallbackEmailAddress ) );
            InitializeSetting( typeof( SettingCallbackChatAddress ) );
            InitializeSetting( typeof( SettingCallbackEmailSubject ) );
            InitializeSetting( typeof( SettingCallbackEmailText ) );
            InitializeSetting( typeof( SettingCallbackAction ) );
            InitializeSetting( typeof( SettingUseLocationInfo ) );
            InitializeSetting( typeof( SettingAppAutostart ) );
            InitializeSetting( typeof( SettingCallCenterAutoReworkTime ) );
            InitializeSetting( typeof( SettingCallCenterAutoRework ) );
            InitializeSetting( typeof( SettingCallCenterLogoutQueuesOnQuit ) );
            InitializeSetting( typeof( SettingCallCenterLoginQueuesOnStart ) );
            InitializeSetting( typeof( SettingCallCenterlogoutQueuesOnScreenlock ) );
            InitializeSetting( typeof( SettingCallCenterloginQueuesOnScreenunlock ) );
            InitializeSetting( typeof( SettingEnableOutlookPresence ) );
            InitializeSetting( typeof( SettingOutlookPresenceShowDetails ) );
            InitializeSetting( typeof( SettingOutlookPresenceShowDateTime ) );
            InitializeSetting( typeof( SettingOutlookPresenceShowEndTime ) );
            InitializeSetting( typeof( SettingOutlookPresenceShowPrivate ) );
            InitializeSetting( typeof( SettingOutlookPresenceShowFree ) );
            InitializeSetting( typeof( SettingOutlookPresenceIMText ) );
            InitializeSetting( typeof( SettingOutlookPresenceIMTextPrivate ) );
            InitializeSetting( typeof( SettingOutlookPresenceIMStatus ) );
            InitializeSetting( typeof( SettingKuandoPlayRingingSound ) );
            InitializeSetting( typeof( SettingKuandoRingingSound ) );
            InitializeSetting( typeof( SettingKuandoRingingSoundVolume ) );
            InitializeSetting( typeof( SettingRingtoneFileIntern ) );
            InitializeSetting( typeof( SettingRingtoneFileExtern ) );
            InitializeSetting( typeof( SettingShowLogo ) );
            InitializeSetting( typeof( SettingAutoUpdate ) );
            InitializeSetting( typeof( SettingCallhistoryRefreshDelay ) );
            InitializeSetting( typeof( SettingLanguage ) );
            InitializeSetting( typeof( SettingForceAutoRedirectProfiles ) );
            InitializeSetting( typeof( SettingRedirectProfileAutoAwayInactive ) );
            InitializeSetting( typeof( SettingRedirectProfileAutoAwayScreenlock ) );
            InitializeSetting( typeof( SettingRedirectProfileAutoAvailable ) );
            InitializeSetting( typeof( SettingRedirectProfileManualAway ) );
            InitializeSetting( typeof( SettingRedirectProfileManualDnd ) );
            InitializeSetting( typeof( SettingRedirectProfileManualAvailable ) );
            InitializeSetting( typeof( SettingRedirectProfileOutlookAppointment ) );
            InitializeSetting( typeof( SettingRedirectProfileApplicationStart ) );
            InitializeSetting( typeof( SettingRedirectProfileApplicationStop ) );
            InitializeSetting( typeof( SettingTapiNumberFormat ) );
            InitializeSetting( typeof( SettingWarningLowMicrophoneLevelLimit ) );
            InitializeSetting( typeof( SettingWarningLowAudioLevelLimit ) );
            InitializeSetting( typeof( SettingRedirectSettingsPollIntervalMinutes ) );
            InitializeSetting( typeof( SettingLogLevelBeyondDebug ) );
            InitializeSetting( typeof( SettingAutoCommitDatev ) );
            InitializeSetting( typeof( SettingAutoCommitDatevOnlyAdressaten ) );
            InitializeSetting( typeof( SettingSkin ) );
            InitializeSetting( typeof( SettingShowAppClosePepStateMessage ) );
            InitializeSetting( typeof( SettingGainLevelMicrophone ) );
            InitializeSetting( typeof( SettingRememberPosition ) );
            InitializeSetting( typeof( SettingCallinfoWindowpositionLeft ) );
            InitializeSetting( typeof( SettingCallinfoWindowpositionTop ) );
            InitializeSetting( typeof( SettingBusylightColorRinging ) );
            InitializeSetting( typeof( SettingBusylightColorInCall ) );
            InitializeSetting( typeof( SettingBusylightColorAvailable ) );
            InitializeSetting( typeof( SettingBusylightColorAway ) );
            InitializeSetting( typeof( SettingBusylightColorDnd ) );
            InitializeSetting( typeof( SettingAlwaysOnTop ) );
            InitializeSetting( typeof( SettingLogLevel ) );
            InitializeSetting( typeof( SettingLogfileSize ) );
            InitializeSetting( typeof( SettingImFeatureMode ) );
            InitializeSetting( typeof( SettingCtiDeviceABCD ) );
            InitializeSetting( typeof( SettingAskForCtiOrAppCall ) );
            InitializeSetting( typeof( SettingAutomaticLogin ) );
            InitializeSetting( typeof( SettingNoAudio ) );
            InitializeSetting( typeof( SettingForceCTI ) );
            InitializeSetting( typeof( SettingSpeeddialsOrientation ) );
            InitializeSetting( typeof( SettingSpeeddialsInOrientationCount ) );
            InitializeSetting( typeof( SettingDisableRinging ) );
            InitializeSetting( typeof( SettingDisableAlertingWhileCTI ) );

            // Runs last so registry values replace the defaults just registered; those entries are
            // client-only, which forces the overwrite.
            LoadGlobalSettings();
        }

        /// <summary>
        /// Reads key and default from the type's attributes and stores a Setting that holds the
        /// default. Registering the same key twice replaces both the type mapping and the value.
        /// </summary>
        private void InitializeSetting( Type type )
        {
            WaitMutex( "InitializeSetting" );

            // Both attributes are required: if one is missing the cast yields null and the Value
            // access throws.
            string key = ( ( SettingsKeyAttribute ) type.GetCustomAttribute( typeof( SettingsKeyAttribute ) ) ).Value;
            object defaultValue = ( ( SettingsDefaultValueAttribute ) type.GetCustomAttribute( typeof( SettingsDefaultValueAttribute ) ) ).Value;

            _settingTypeKeyMap[key] = type;

            // ClientOnly marks the entry as a local default. ProcessLoadedSettingsList therefore
            // replaces it with any loaded value, whatever the store target.
            Setting setting = new Setting( key, defaultValue )
            {
                ClientOnly = true
            };

            _values[key] = setting;

            ReleaseMutex( "InitializeSetting" );
        }

        /// <summary>
        /// Returns null when no hotkey was provisioned for the action; reads the dictionary without
        /// taking the semaphore.
        /// </summary>
        public HotKey GetHotkey( HotKeyActionType action )
        {
            if( _hotkeys.TryGetValue( action, out HotKey hotkey ) )
            {
                return hotkey;
            }

            return null;
        }

        /// <summary>
        /// Returns null for keys never registered through InitializeSetting.
        /// </summary>
        public Type GetSettingType( string key )
        {
            if( _settingTypeKeyMap.TryGetValue( key, out Type type ) )
            {
                return type;
            }

            return null;
        }

        /// <summary>
        /// Unknown keys and setting types without SettingsValueTypeAttribute both yield
        /// typeof(object), so callers always receive a type.
        /// </summary>
        public static Type GetSettingValueType( string key )
        {
            Type settingType = ApplicationBaseX.Instance().Settings.GetSettingType( key );
            if( settingType != null )
            {
                SettingsValueTypeAttribute attributeValueType = ( SettingsValueTypeAttribute ) settingType.GetCustomAttribute( typeof( SettingsValueTypeAttribute ) );

                if( attributeValueType == null )
                {
                    return typeof( object );
                }

                return attributeValueType.Value;
            }

            return typeof( object );
        }

        /// <summary>
        /// Reads every value under the client registry path into Setting objects and merges them
        /// through ProcessLoadedSettingsList while holding the semaphore. Any exception, including
        /// one from the merge, is logged and the method returns normally, keeping whatever was
        /// merged before the failure.
        /// </summary>
        public void LoadGlobalSettings()
        {
            WaitMutex( "LoadGlobalSettings" );

            try
            {
                Dictionary<string, object> values = RegistryUtils.GetValueList( Constants.RegistryPathClient );

                Dictionary<string, Setting> loadedSettings = new Dictionary<string, Setting>();

                foreach( KeyValuePair<string, object> pair in values )
                {
                    // Registry values arrive as raw objects; strings starting with "**" are
                    // deserialized later in ProcessLoadedSettingsList.
                    Setting setting = new Setting( pair.Key, pair.Value );

                    loadedSettings.Add( pair.Key, setting );
                }

                ProcessLoadedSettingsList( loadedSettings );
            }
            catch( Exception ex )
            {
                log.Error( "Unable to read settings from registry: " + Constants.RegistryPathClient, ex );
            }
            finally
            {
                ReleaseMutex( "LoadGlobalSettings" );
            }
        }

        /// <summary>
        /// Loads the user's settings after login. Server values come first, then local-database
        /// values (whose merge also applies legacy overrides), then hotkeys. PostLoadActions
        /// repairs derived values, and a background save writes the result to the local database.
        /// The method returns before that save finishes.
        /// </summary>
        public async Task LoadUserSettingsAsync()
        {
            // Taken here and released in the finally inside the Task.Run body, so the semaphore
            // stays held for the whole server and database merge.
            await WaitMutexAsync( "LoadUserSettingsAsync" );

            await Task.Run( async () =>
            {
                try
                {
                    // Item1 carries ordinary settings and Item2 hotkey entries. On a null result
                    // every merge below is skipped, but PostLoadActions and the background save
                    // still run.
                    Tuple<ICollection<Setting>, ICollection<Setting>> provisionedSettings = await RESTWebservice.Instance().GetAllProvisionedSettingsAsync( _applicationBase.ApplicationShutdowncancellationToken, false );

                    if( provisionedSettings != null )
                    {
                        foreach( Setting setting in provisionedSettings.Item1 )
                        {
                            // Server values replace the in-memory entry for every setting not
                            // flagged client-only, including the registered defaults.
                            if( !setting.ClientOnly )
                            {
                                _values[setting.KeyName] = setting;
                            }
                        }

                        // Local values are merged after the server values. For keys stored locally
                        // or in the registry, and for keys whose entry is still client-only, the
                        // local value therefore wins over the server one.
                        Dictionary<string, Setting> localSettings = SettingsController.LoadSettings();

                        ProcessLoadedSettingsList( localSettings );

                        // Legacy values are consulted inside ProcessLoadedSettingsList just above,
                        // so clearing them has to come after that call.
                        LegacySettingsHandler.Instance().ClearSettings();

                        foreach( Setting setting in provisionedSettings.Item2 )
                        {
                            if( !setting.ClientOnly )
                            {
                                try
                                {
                                    // The action id is the text after the last underscore: a key
                                    // "hotkey_12" gives 12. Keys without a numeric tail throw, and
                                    // the empty catch skips that entry.
                                    int id = Convert.ToInt32( setting.KeyName.Split( '_' ).Last() );
                                    HotKey hotkey = new HotKey
                                    {
                                        Shortcut = ( string ) setting.Value,
                                        Id = ( HotKeyActionType ) id,
                                        IsClientOnly = setting.ClientOnly,
                                        IsReadOnly = setting.Readonly
                                    };
                                    // A later entry for the same action replaces an earlier one.
                                    _hotkeys[hotkey.Id] = hotkey;
                                }
                                catch { }
                            }
                        }
                    }
                }
                catch( Exception ex )
                {
                    log.Error( "Unable to load settings", ex );
                }
                finally
                {
                    ReleaseMutex( "LoadUserSettingsAsync" );
                }
            } );

            // Runs after the semaphore is released because it calls GetStringValue, GetValue and
            // SetValue, which take the semaphore themselves.
            PostLoadActions();

            // Save settings asynchronous
            BackgroundWorker w = new BackgroundWorker();
            // Runs on a thread-pool thread and is not awaited. The save takes the semaphore
            // itself, so it waits for any setter already in progress.
            w.DoWork += ( object o, DoWorkEventArgs e ) =>
            {
                SaveSettingsToLocalDatabase();
            };
            w.RunWorkerAsync();
        }

        /// <summary>
        /// Writes every non-null value to the local database while holding the semaphore. Strings,
        /// ints and longs are stored unchanged, except the strings "true" and "false" in any letter
        /// case. Those, and every other type, go through SerializeSettingsObject.
        /// </summary>
        private void SaveSettingsToLocalDatabase()
        {
            WaitMutex( "SaveSettingsToLocalDatabase" );

            foreach( var kv in _values )
            {
                if( kv.Value.Value != null )
                {
                    object serializedValue = kv.Value.Value;

                    // Examples: 42 is stored as 42; "TRUE" fails the check, is converted to the
                    // bool true and stored as "**System.Boolean_[True]"; a bool false becomes
                    // "**System.Boolean_[False]".
                    if( !( IsStoreSupportedDataType( kv.Value.Value )
                            && !string.Equals( kv.Value.Value as string, "true", StringComparison.OrdinalIgnoreCase )
                            && !string.Equals( kv.Value.Value as string, "false", StringComparison.OrdinalIgnoreCase ) ) )
                    {
                        // The string-to-bool conversion is reached only for "true"/"false"
                        // strings, because every other string passed the store-supported check.
                        serializedValue = SerializeSettingsObject( StoreTargetType.DatabaseLocal, kv.Value.Value is string boolString ? Convert.ToBoolean( boolString ) : kv.Value.Value, true );
                    }

                    SettingsController.SaveSetting( kv.Value.KeyName, serializedValue );
                    log.Debug( $"Setting: {kv.Value.KeyName} = {serializedValue}" );
                }
            }

            ReleaseMutex( "SaveSettingsToLocalDatabase" );
        }

        /// <summary>
        /// Merges loaded settings into _values. Callers must already hold the semaphore; this
        /// method does not take it. The Setting objects from the argument are stored themselves and
        /// may get their Value replaced.
        /// </summary>
        private void ProcessLoadedSettingsList( Dictionary<string, Setting> settings )
        {
            foreach( var key in settings.Keys )
            {
                Setting setting = settings[key];

                // A loaded value replaces an existing entry only when this flag is set or the key
                // is not in _values yet.
                bool forceOverwritingAsLocalParameter = false;

                if( _settingTypeKeyMap.TryGetValue( key, out Type settingType ) )
                {
                    // Every registered setting type must carry SettingsStoreTargetAttribute; a
                    // missing one makes the cast yield null and the Value access throw.
                    StoreTargetType storetarget = ( ( SettingsStoreTargetAttribute ) settingType.GetCustomAttribute( typeof( SettingsStoreTargetAttribute ) ) ).Value;

                    if( !_values.TryGetValue( key, out Setting existingSetting ) )
                    {
                        existingSetting = null;
                    }

                    // Values kept locally (local database or registry target) always win, as do
                    // values for keys with no entry or with a client-only default. A
                    // server-provisioned entry for a server-stored key is kept. Unknown keys skip
                    // this block and are added only when absent.
                    if( storetarget == StoreTargetType.DatabaseLocal || storetarget == StoreTargetType.Registry || existingSetting == null || existingSetting.ClientOnly )
                    {
                        forceOverwritingAsLocalParameter = true;
                    }
                };

                if( forceOverwritingAsLocalParameter || !_values.ContainsKey( key ) )
                {
                    var settingLoaded = setting;
                    var valueString = setting.Value as string;
                    // Serialized objects start with "**". A value of exactly "**" or shorter stays
                    // a raw string.
                    if( valueString != null && valueString.Length > 2 && valueString.Substring( 0, 2 ) == "**" )
                    {
                        // A failed deserialization returns null, so the null check below skips the
                        // key and keeps the current value.
                        settingLoaded.Value = DeserializeSettingsObject( valueString );
                    }

                    // A null value, whether loaded or produced by deserialization, never
                    // overwrites an existing entry.
                    if( settingLoaded.Value != null )
                    {
                        // have to override value if legacy setting exist
                        if( LegacySettingsHandler.Instance()._settings.TryGetValue( key, out object legacyValue ) )
                        {
                            // Empty legacy strings and non-string legacy values are ignored and
                            // the loaded value stays.
                            if( legacyValue is string legacyValueStr && !string.IsNullOrEmpty( legacyValueStr ) )
                            {
                                // Only the exact lower-case spellings are turned into bool here;
                                // other strings go on to the numeric check.
                                if( legacyValueStr == "true" || legacyValueStr == "false" )
                                {
                                    settingLoaded.Value = Convert.ToBoolean( legacyValueStr );
                                }
                                else if( legacyValueStr.IsNumeric() )
                                {
                                    // Numeric legacy strings are stored as int, a type GetIntValue
                                    // reads directly.
                                    settingLoaded.Value = Convert.ToInt32( legacyValueStr );
                                }
                                else
                                {
                                    // Anything else replaces the loaded value as a plain string.
                                    settingLoaded.Value = legacyValueStr;
                                }
                            }
                        }
                        // was local only and is therefore overwritten
                        _values[key] = settingLoaded;
                    }
                }
            }
        }

        /// <summary>
        /// Repairs derived values once all sources are merged. It runs without holding the
        /// semaphore because every getter and SetValue here takes it. Repaired values are persisted
        /// through SetValue, which calls Save on each entry.
        /// </summary>
        private void PostLoadActions()
        {
            // default file
            string ringtone = GetStringValue( typeof( SettingRingtoneFileIntern ) );
            // Fallback for a missing file: first the same file name under the application's
            // misc\wav folder, then the configured default name there. If neither exists, the
            // setting is left unchanged and an error is logged. Example: a missing
            // "D:\old\bell.wav" becomes "<BaseDirectory>misc\wav\bell.wav" when that file exists.
            if( !File.Exists( ringtone ) )
            {
                string ringtoneFilename = Path.GetFileName( ringtone );
                string existingPath = $"{AppDomain.CurrentDomain.BaseDirectory}misc\\wav\\{ringtoneFilename}";
                if( !File.Exists( existingPath ) )
                {
                    existingPath = $"{AppDomain.CurrentDomain.BaseDirectory}misc\\wav\\{_applicationBase.CONFIG.DefaultRingtoneIntern}";
                }

                if( File.Exists( existingPath ) )
                {
                    SetValue( typeof( SettingRingtoneFileIntern ), existingPath );
                }
                else
                {
                    log.Error( "Missing ringtone file (intern): " + ringtone );
                }
            }

            // default file
            string ringtoneExtern = GetStringValue( typeof( SettingRingtoneFileExtern ) );
            // Same fallback chain for the external ringtone, ending at its own configured default.
            if( !File.Exists( ringtoneExtern ) )
            {
                string ringtoneFilename = Path.GetFileName( ringtoneExtern );
                string existingPath = $"{AppDomain.CurrentDomain.BaseDirectory}misc\\wav\\{ringtoneFilename}";
                if( !File.Exists( existingPath ) )
                {
                    existingPath = $"{AppDomain.CurrentDomain.BaseDirectory}misc\\wav\\{_applicationBase.CONFIG.DefaultRingtoneExtern}";
                }

                if( File.Exists( existingPath ) )
                {
                    SetValue( typeof( SettingRingtoneFileExtern ), existingPath );
                }
                else
                {
                    log.Error( "Missing ringtone file (extern): " + ringtoneExtern );
                }
            }

            // default file
            string callrecordingAnnouncementStartFile = GetStringValue( typeof( SettingCallRecordingsAnnouncementStartFile ) );
            // For the recording announcements the last fallback is a fixed file name in misc\wav
            // instead of a configured one.
            if( !File.Exists( callrecordingAnnouncementStartFile ) )
            {
                string recordingFilename = Path.GetFileName( callrecordingAnnouncementStartFile );
                string existingPath = $"{AppDomain.CurrentDomain.BaseDirectory}misc\\wav\\{recordingFilename}";
                if( !File.Exists( existingPath ) )
                {
                    existingPath = $"{AppDomain.CurrentDomain.BaseDirectory}misc\\wav\\recording_start.wav";
                }

                if( File.Exists( existingPath ) )
                {
                    SetValue( typeof( SettingCallRecordingsAnnouncementStartFile ), existingPath );
                }
                else
                {
                    log.Error( "Missing call recording announcement start file: " + callrecordingAnnouncementStartFile );
                }
            }

            // default file
            string callrecordingAnnouncementEndFile = GetStringValue( typeof( SettingCallRecordingsAnnouncementEndFile ) );
            // Same chain for the end announcement, ending at its fixed file name.
            if( !File.Exists( callrecordingAnnouncementEndFile ) )
            {
                string recordingFilename = Path.GetFileName( callrecordingAnnouncementEndFile );
                string existingPath = $"{AppDomain.CurrentDomain.BaseDirectory}misc\\wav\\{recordingFilename}";
                if( !File.Exists( existingPath ) )
                {
                    existingPath = $"{AppDomain.CurrentDomain.BaseDirectory}misc\\wav\\recording_end.wav";
                }

                if( File.Exists( existingPath ) )
                {
                    SetValue( typeof( SettingCallRecordingsAnnouncementEndFile ), existingPath );
                }
                else
                {
                    log.Error( "Missing call recording announcement End file: " + callrecordingAnnouncementEndFile );
                }
            }

            // default file
            string notifySound = GetStringValue( typeof( SettingNotifySoundFile ) );
            // Same chain for the notification sound, ending at the configured IM ringtone name.
            if( !File.Exists( notifySound ) )
            {
                string notifyFile = Path.GetFileName( notifySound );
                string existingPath = $"{AppDomain.CurrentDomain.BaseDirectory}misc\\wav\\{notifyFile}";
                if( !File.Exists( existingPath ) )
                {
                    existingPath = $"{AppDomain.CurrentDomain.BaseDirectory}misc\\wav\\{_applicationBase.CONFIG.DefaultRingtoneIM}";
                }

                if( File.Exists( existingPath ) )
                {
                    SetValue( typeof( SettingNotifySoundFile ), existingPath );
                }
                else
                {
                    log.Error( "Missing call recording announcement End file: " + notifySound );
                }
            }

            // check NoAudio-Client mode
            bool? noAudio = GetBoolValue( typeof( SettingNoAudio ) );
            // A null NoAudio value falls back to the default registered under the key "noAudio".
            // That default must be a bool, since casting null to bool throws. A true result
            // switches the application to forced CTI.
            if( noAudio ?? ( bool ) GetDefaultValue( "noAudio" ) )
            {
                _applicationBase.IsCtiForced = true;
            }

            // update wave mapper and check if device is existing
            AudioDevice device = ( AudioDevice ) GetValue( typeof( SettingAudioPlaybackDevice ) );
            // GetValue hands back the stored AudioDevice instance, so assigning WmmeIndex updates
            // the setting in place without SetValue. -1 marks a device the device service no
            // longer reports.
            if( device != null )
            {
                var mappedDevice = _applicationBase.AudioDeviceService.GetRenderDevice( device.DeviceId );
                device.WmmeIndex = mappedDevice != null ? mappedDevice.WmmeIndex : -1;
            }
            // Playback and ringtone devices are looked up among render devices, the recording
            // device among capture devices.
            device = ( AudioDevice ) GetValue( typeof( SettingAudioRecordingDevice ) );
            if( device != null )
            {
                var mappedDevice = _applicationBase.AudioDeviceService.GetCaptureDevice( device.DeviceId );
                device.WmmeIndex = mappedDevice != null ? mappedDevice.WmmeIndex : -1;
            }
            device = ( AudioDevice ) GetValue( typeof( SettingAudioRingtoneDevice ) );
            if( device != null )
            {
                var mappedDevice = _applicationBase.AudioDeviceService.GetRenderDevice( device.DeviceId );
                device.WmmeIndex = mappedDevice != null ? mappedDevice.WmmeIndex : -1;
            }

            // no iLBC support in this version
            string[] availableCodecs = GetStringValue( typeof( SettingAudioCodecs ) ).Split( ',' );
            // The codec setting is a comma-separated list of Name(T) or Name(F) entries, and the
            // last three characters of each trimmed entry are the flag. Each entry must be at
            // least three characters long and the setting must not resolve to null; otherwise
            // Split or Substring throws.
            bool wasILBC = false;
            string newCodecsConfig = string.Empty;
            foreach( string codecString in availableCodecs )
            {
                string codecNameTrimmed = codecString.Trim();
                // Example: "G722(T)" gives acodec "G722" and adefault true. Any flag other than
                // "(T)" is rewritten as "(F)".
                string acodec = codecNameTrimmed.Substring( 0, codecNameTrimmed.Length - 3 );
                bool adefault = codecNameTrimmed.Substring( codecNameTrimmed.Length - 3 ) == "(T)" ? true : false;

                if( acodec == "iLBC-13k3" )
                {
                    wasILBC = true;
                    continue; // do not add this one
                }

                if( !String.IsNullOrEmpty( newCodecsConfig ) )
                {
                    newCodecsConfig += ",";
                }
                newCodecsConfig += acodec + "(" + ( adefault ? "T" : "F" ) + ")";
            }

            // The rebuilt list is saved only when an iLBC entry was dropped, so trimming or flag
            // rewriting alone is not persisted. Example: "PCMA(T), iLBC-13k3(F), G722(F)" becomes
            // "PCMA(T),G722(F)".
            if( wasILBC )
            {
                SetValue( typeof( SettingAudioCodecs ), newCodecsConfig );
            }
            // Set Default values
            if( String.IsNullOrWhiteSpace( GetStringValue( typeof( SettingCallbackEmailSubject ) ) ) )
            {
                // Written only when the current subject is empty or whitespace; the
                // percent-delimited placeholders are stored literally.
                SetValue( typeof( SettingCallbackEmailSubject ), $"{Localization.GetString( "Common_Call" )}: %CALLER_NUMBER% (%CALLER_NAME%)" );
            }

            // Same rule for the message body, which keeps its own placeholders literally.
            if( String.IsNullOrWhiteSpace( GetStringValue( typeof( SettingCallbackEmailText ) ) ) )
            {
                SetValue( typeof( SettingCallbackEmailText ), "CALLER_NAME: %CALLER_NAME%\nCALLER_NUMBER: %CALLER_NUMBER%\nTIMESTAMP: %TIMESTAMP%\nCOMPANY: %COMPANY%\nCITY: %CITY%\nEMAIL: %EMAIL%" );
            }

            // Set/Override language setting if none there
            string language = GetStringValue( typeof( SettingLanguage ) );
            // For a blank language the culture is set inside Dispatcher.Invoke.
            // Thread.CurrentThread there is the UI thread, so only its cultures change, not the
            // calling worker thread's. Invoke blocks until the UI thread has run it.
            if( String.IsNullOrWhiteSpace( language ) )
            {
                RegistryUtils.SetRegistryValue( Constants.RegistryPathClient, "language", language );
                Application.Current.Dispatcher.Invoke( () =>
                {
                    Localization.Culture = Localization.GetCultureFrom3LetterAcronym( language );
                    Thread.CurrentThread.CurrentUICulture = Localization.Culture;
                    Thread.CurrentThread.CurrentCulture = Localization.Culture;
                } );
            }
            // The current value is written back to the registry key "language" whether or not it
            // was blank.
            RegistryUtils.SetRegistryValue( Constants.RegistryPathClient, "language", language );

            string ctiDevice = GetStringValue( typeof( SettingCtiDevice ) );
            string ctiDeviceABCD = GetStringValue( typeof( SettingCtiDeviceABCD ) );
            // Runs only when the newer setting is empty and the older one is set, and it keeps
            // only the last character of the older value. Example: "Device C" gives "C" in
            // SettingCtiDeviceABCD. SettingCtiDevice is then cleared, so the step does not repeat
            // on the next start.
            if( String.IsNullOrWhiteSpace( ctiDeviceABCD ) && !String.IsNullOrWhiteSpace( ctiDevice ) )
            {
                // remove bulkshit from old variant
                int startpos = ctiDevice.Length - 1;
                ctiDeviceABCD = ctiDevice.Substring( startpos, ctiDevice.Length - startpos );
                SetValue( typeof( SettingCtiDeviceABCD ), ctiDeviceABCD );
                SetValue( typeof( SettingCtiDevice ), string.Empty );
            }

            // generate default values for orientation of speeddials
            if( _applicationBase.IsTheVeryFirstStartAfterUpdate && _applicationBase.IsTheVeryFirstRun )
            {
                // Applied only when both first-run flags are set; the count 8 is stored as an int,
                // which GetIntValue reads directly.
                SetValue( typeof( SettingSpeeddialsOrientation ), ( int ) SpeeddialsOrientationType.Vertical );
                SetValue( typeof( SettingSpeeddialsInOrientationCount ), ( int ) 8 );
            }
        }

        /// <summary>
        /// Updates the in-memory entry, or creates one for a key that was never registered, and
        /// then calls Save on it while holding the semaphore. Types without SettingsKeyAttribute
        /// throw ArgumentException before any locking.
        /// </summary>
        public void SetValue( Type settingType, object value )
        {
            if( !settingType.IsDefined( typeof( SettingsKeyAttribute ) ) )
            {
                throw new ArgumentException();
            }

            WaitMutex( "SetValue" );

            string key = ( ( SettingsKeyAttribute ) settingType.GetCustomAttribute( typeof( SettingsKeyAttribute ) ) ).Value;

            if( _values.TryGetValue( key, out Setting setting ) )
            {
                // Only Value changes; the entry keeps its ClientOnly and read-only flags.
                setting.Value = value;
            }
            else
            {
                setting = new Setting( key, value );
                _values[key] = setting;
            }
            setting.Save();

            ReleaseMutex( "SetValue" );
        }

        /// <summary>
        /// Returns the live Setting object. A missing key gets a new entry holding the attribute
        /// default, which is kept so that later getters find it.
        /// </summary>
        public Setting GetSetting( Type settingType )
        {
            if( !settingType.IsDefined( typeof( SettingsKeyAttribute ) ) )
            {
                throw new ArgumentException();
            }

            WaitMutex( "GetSetting" );

            string key = ( ( SettingsKeyAttribute ) settingType.GetCustomAttribute( typeof( SettingsKeyAttribute ) ) ).Value;
            try
            {
                if( _values.TryGetValue( key, out Setting setting ) )
                {
                    return setting;
                }
                else
                {
                    object defaultValue = ( ( SettingsDefaultValueAttribute ) settingType.GetCustomAttribute( typeof( SettingsDefaultValueAttribute ) ) ).Value;

                    setting = new Setting( key, defaultValue );

                    _values[key] = setting;

                    return setting;
                }
            }
            finally
            {
                ReleaseMutex( "GetSetting" );
            }
        }

        /// <summary>
        /// Looks the type up by key string through the application singleton; unknown keys and null
        /// defaults both yield null.
        /// </summary>
        public static object GetDefaultValue( string key )
        {
            Type settingType = ApplicationBaseX.Instance().Settings.GetSettingType( key );
            if( settingType != null )
            {
                object defaultValue = ( ( SettingsDefaultValueAttribute ) settingType.GetCustomAttribute( typeof( SettingsDefaultValueAttribute ) ) ).Value;

                if( defaultValue != null )
                {
                    return defaultValue;
                }
            }

            return null;
        }

        /// <summary>
        /// Raw value with no default fallback: a missing key and an empty string both return null.
        /// Any other stored object is returned as the same instance that _values holds.
        /// </summary>
        public object GetValue( Type settingType )
        {
            if( !settingType.IsDefined( typeof( SettingsKeyAttribute ) ) )
            {
                throw new ArgumentException();
            }

            WaitMutex( "GetValue" );

            string key = ( ( SettingsKeyAttribute ) settingType.GetCustomAttribute( typeof( SettingsKeyAttribute ) ) ).Value;
            try
            {
                if( _values.TryGetValue( key, out Setting setting ) )
                {
                    if( setting.Value is string strValue )
                    {
                        // Example: a stored "" returns null, so callers cannot tell it apart from
                        // a missing key.
                        return !string.IsNullOrEmpty( strValue ) ? strValue : null;
                    }
                    else
                    {
                        return setting.Value;
                    }
                }
            }
            finally
            {
                ReleaseMutex( "GetValue" );
            }

            return null;
        }

        /// <summary>
        /// Returns the stored string, or the attribute default when the key is missing or the
        /// stored value is not a string. The default is also used when
        /// SettingsForceDefaultIfEmptyStringAttribute has Value true and the string is empty. The
        /// default is cast to string, so a non-string default throws InvalidCastException.
        /// </summary>
        public string GetStringValue( Type settingType )
        {
            if( !settingType.IsDefined( typeof( SettingsKeyAttribute ) ) )
            {
                throw new ArgumentException();
            }

            WaitMutex( "GetStringValue" );

            string key = ( ( SettingsKeyAttribute ) settingType.GetCustomAttribute( typeof( SettingsKeyAttribute ) ) ).Value;
            try
            {
                if( _values.TryGetValue( key, out Setting setting ) )
                {
                    SettingsForceDefaultIfEmptyStringAttribute attribForceDefaultStringEmpty = ( SettingsForceDefaultIfEmptyStringAttribute ) settingType.GetCustomAttribute( typeof( SettingsForceDefaultIfEmptyStringAttribute ) );

                    bool forceDefaultStringEmpty = attribForceDefaultStringEmpty != null ? attribForceDefaultStringEmpty.Value : false;

                    if( setting.Value is string value )
                    {
                        // Examples: with the attribute set to true, a stored "" returns the
                        // default; without it, "" is returned as is.
                        if( !forceDefaultStringEmpty || ( forceDefaultStringEmpty && ( ( string ) setting.Value != string.Empty ) ) )
                        {
                            return value;
                        }
                    }
                }

                object defaultValue = ( ( SettingsDefaultValueAttribute ) settingType.GetCustomAttribute( typeof( SettingsDefaultValueAttribute ) ) ).Value;

                if( defaultValue != null )
                {
                    return ( string ) defaultValue;
                }
            }
            finally
            {
                ReleaseMutex( "GetStringValue" );
            }

            return null;
        }

        /// <summary>
        /// Accepts a stored bool, or the strings true and false in any letter case. Anything else,
        /// including ints, falls back to the attribute default cast to bool. Null comes back only
        /// when that default is null.
        /// </summary>
        public bool? GetBoolValue( Type settingType )
        {
            if( !settingType.IsDefined( typeof( SettingsKeyAttribute ) ) )
            {
                throw new ArgumentException();
            }

            WaitMutex( "GetBoolValue" );

            string key = ( ( SettingsKeyAttribute ) settingType.GetCustomAttribute( typeof( SettingsKeyAttribute ) ) ).Value;
            try
            {
                if( _values.TryGetValue( key, out Setting setting ) )
                {
                    if( setting.Value is bool )
                    {
                        return ( bool ) setting.Value;
                    }
                    else if( setting.Value is string strVal )
                    {
                        // Strings such as "1" or "yes" are not parsed and fall through to the
                        // default.
                        if( string.Equals( strVal, "true", StringComparison.OrdinalIgnoreCase ) || string.Equals( strVal, "false", StringComparison.OrdinalIgnoreCase ) )
                        {
                            try
                            {
                                return Convert.ToBoolean( strVal );
                            }
                            catch( Exception )
                            {
                                log.Error( "Unable converting bool setting (key: " + key + ", value: " + strVal );
                            }
                        }
                    }
                }

                object defaultValue = ( ( SettingsDefaultValueAttribute ) settingType.GetCustomAttribute( typeof( SettingsDefaultValueAttribute ) ) ).Value;

                if( defaultValue != null )
                {
                    return ( bool ) defaultValue;
                }
            }
            finally
            {
                ReleaseMutex( "GetBoolValue" );
            }

            return null; // default value missing
        }

        /// <summary>
        /// Accepts long, int or a string parsed with Convert.ToInt32. Unparsable strings are logged
        /// and fall back to the default, which must be an int when it is not null.
        /// </summary>
        public int? GetIntValue( Type settingType )
        {
            if( !settingType.IsDefined( typeof( SettingsKeyAttribute ) ) )
            {
                throw new ArgumentException();
            }

            WaitMutex( "GetIntValue" );

            string key = ( ( SettingsKeyAttribute ) settingType.GetCustomAttribute( typeof( SettingsKeyAttribute ) ) ).Value;

            try
            {
                if( _values.TryGetValue( key, out Setting setting ) )
                {
                    if( setting.Value is long )
                    {
                        // In the default unchecked context the narrowing keeps the low 32 bits:
                        // 4294967297 becomes 1 and 3000000000 becomes -1294967296.
                        return ( int ) ( long ) setting.Value;
                    }
                    else if( setting.Value is int )
                    {
                        return ( int ) setting.Value;
                    }
                    else if( setting.Value is string strVal )
                    {
                        try
                        {
                            // "42" gives 42; empty, fractional or out-of-range strings such as
                            // "4.5" throw and end in the log-and-default path.
                            return Convert.ToInt32( strVal );
                        }
                        catch( Exception )
                        {
                            log.Error( "Unable converting int setting (key: " + key + ", value: " + strVal );
                        }
                    }
                }

                object defaultValue = ( ( SettingsDefaultValueAttribute ) settingType.GetCustomAttribute( typeof( SettingsDefaultValueAttribute ) ) ).Value;

                if( defaultValue != null )
                {
                    return ( int ) defaultValue;
                }
            }
            finally
            {
                ReleaseMutex( "GetIntValue" );
            }

            return null; // default value missing
        }

        /// <summary>
        /// These three types are written to the store unchanged; anything else is serialized first.
        /// </summary>
        public static bool IsStoreSupportedDataType( object value )
        {
            return value is string || value is int || value is long;
        }

        /// <summary>
        /// Produces "**", the full type name, an underscore and one "[Name:value]" token per
        /// property marked with SettingsElementAttribute. Values are written with ToString and null
        /// as "null". The value must not be null, because GetType is called on it.
        /// </summary>
        public static string SerializeSettingsObject( StoreTargetType storeTarget, object value, bool forceBoolSerialization )
        {
            // For the server target a bool becomes plain "true" or "false", unless serialization
            // is forced.
            if( storeTarget == StoreTargetType.DatabaseServer && value is bool && !forceBoolSerialization )
            {
                // new Webserver Variant uses true and false
                return Convert.ToString( value ).ToLower();
            }

            string serialized = "**";

            Type type = value.GetType();

            // Bools skip the attribute scan: true gives "**System.Boolean_[True]".
            if( value is bool )
            {
                serialized += type.FullName + "_[" + value + "]";
                return serialized;
            }

            // Only types with SettingsAwareAttribute get the type name and property tokens; for
            // any other type the result is just "**".
            foreach( Attribute attribute in type.GetCustomAttributes() )
            {
                if( attribute is SettingsAwareAttribute )
                {
                    serialized += type.FullName + "_";
                    foreach( PropertyInfo info in type.GetProperties() )
                    {
                        foreach( Attribute attributeProp in info.GetCustomAttributes() )
                        {
                            if( attributeProp is SettingsElementAttribute )
                            {
                                // Property order comes from Type.GetProperties, which has no fixed
                                // order, but DeserializeSettingsObject matches tokens by name, so
                                // the order does not matter.
                                object prop = info.GetValue( value );
                                serialized += "[" + info.Name + ":" + ( prop != null ? prop.ToString() : "null" ) + "]";
                                // Stops at the first SettingsElementAttribute so a property is
                                // written only once.
                                break;
                            }
                        }
                    }
                    break;
                }
            }

            return serialized;
        }

        /// <summary>
        /// Reverses SerializeSettingsObject. Blank input, input without the "**" prefix and any
        /// exception give null. Input with no '[' or no closing bracket comes back as the raw
        /// string.
        /// </summary>
        public static object DeserializeSettingsObject( string value )
        {
            if( string.IsNullOrWhiteSpace( value ) )
            {
                return null;
            }

            try
            {
                // A one-character input makes Substring throw; the catch below turns that into
                // null.
                if( value.Substring( 0, 2 ) != "**" )
                {
                    return null;
                }

                int vorstrichPos = value.IndexOf( '[' );
                if( vorstrichPos == -1 )
                {
                    return value;
                }

                // Drops the leading "**" and the underscore before '['. For
                // "**System.Boolean_[True]" the '[' is at index 17, so Substring(2, 14) gives
                // "System.Boolean".
                string objsubstr = value.Substring( 2, vorstrichPos - 3 ); //Type name
                // Type.GetType with a bare full name finds types only in the calling assembly and
                // the core library. An unresolved name throws, and the outer catch turns that into
                // null.
                Type type = Type.GetType( objsubstr, true );

                if( typeof( bool ).IsAssignableFrom( type ) )
                {
                    int stPos = value.IndexOf( ']', vorstrichPos );
                    if( stPos == -1 )
                    {
                        return value; //OLD Settings Version
                    }
                    // For "**System.Boolean_[True]", '[' is at 17 and ']' at 22, so the four
                    // characters "True" are compared. Only that exact spelling gives true; "true"
                    // gives false.
                    return ( value.Substring( vorstrichPos + 1, ( stPos - vorstrichPos - 1 ) ) == "True" ) ? true : false;
                }

                int klammerpos = value.LastIndexOf( ']' );
                if( klammerpos == -1 )
                {
                    return value; //OLD Settings Version
                }
                // Passes the span from the first '[' to the last ']', both included; the keys of
                // the returned map are matched against property names below.
                Dictionary<string, string> objectteile = RegularExpression.TokenizeSettingsProperties( value.Substring( vorstrichPos, klammerpos - vorstrichPos + 1 ) );

                // The type needs a public parameterless constructor. Properties without a matching
                // token keep their constructor values.
                object newObject = Activator.CreateInstance( type );

                foreach( PropertyInfo info in type.GetProperties() )
                {
                    foreach( Attribute attributeProp in info.GetCustomAttributes() )
                    {
                        if( attributeProp is SettingsElementAttribute )
                        {
                            foreach( KeyValuePair<string, string> objteil in objectteile )
                            {
                                if( objteil.Key == info.Name )
                                {
                                    try
                                    {
                                        // Guid cannot be converted with Convert.ChangeType, so it
                                        // is parsed with the Guid constructor.
                                        if( typeof( Guid ).IsAssignableFrom( info.PropertyType ) )
                                        {
                                            info.SetValue( newObject, new Guid( objteil.Value ) );
                                        }
                                        else
                                        {
                                            // The token "null" restores a null written by
                                            // SerializeSettingsObject. Other text is converted to
                                            // the property type using the current thread culture.
                                            info.SetValue( newObject, objteil.Value != "null" ? Convert.ChangeType( objteil.Value, info.PropertyType ) : null );
                                        }
                                        break;
                                    }
                                    catch( Exception ex )
                                    {
                                        // A failed conversion leaves that property at its
                                        // constructor value, and the loop moves on to the next
                                        // property.
                                        log.Error( "Fehler bei der Typumwandlung", ex );
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                return newObject;
            }
            catch( Exception ex )
            {
                // Any failure, such as an unresolvable type name or a missing constructor, ends
                // here with null, which ProcessLoadedSettingsList treats as having no value.
                log.Error( "Unable to read setting " + value, ex );
                return null;
            }
        }
    }
}
