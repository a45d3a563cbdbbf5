/*
 * Declares general settings as empty marker classes whose attributes carry all of an entry's data:
 * the key string, the default, where the value is stored (local database, server database or
 * registry) and, for each entry here, a value type. The classes have no members, so everything
 * known about an entry comes from its four attributes. Renaming a class leaves its stored key
 * unchanged, because the key is the string passed to SettingsKey.
 */
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Models.Settings.Attributes;

namespace QUAROZO.Domain.Services.Settings
{
    // Setting keys for window, start, look, logging and update: each class names one entry of Settings (key, default, store target, value type).

    [SettingsKey("alwaysOnTop"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(bool))]
    public class SettingAlwaysOnTop { }

    /// <summary>
    /// Like alwaysOnTop above, this flag is kept in the local database and starts as false.
    /// </summary>
    [SettingsKey("appAutostart"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(bool))]
    public class SettingAppAutostart { }

    /// <summary>
    /// Unlike the start-up flags around it, autoUpdate is kept in the server database, and it
    /// defaults to true.
    /// </summary>
    [SettingsKey("autoUpdate"), SettingsDefaultValue(true), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingAutoUpdate { }

    /// <summary>
    /// The key is written all in lower case, unlike the class name. The string given here is the
    /// key that is stored.
    /// </summary>
    [SettingsKey("automaticlogin"), SettingsDefaultValue(true), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(bool))]
    public class SettingAutomaticLogin { }

    /// <summary>
    /// This key and the Top key below default to int.MinValue, the smallest int, rather than to 0.
    /// </summary>
    [SettingsKey("callinfoWindowpositionLeft"), SettingsDefaultValue(int.MinValue), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingCallinfoWindowpositionLeft { }

    [SettingsKey("callinfoWindowpositionTop"), SettingsDefaultValue(int.MinValue), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingCallinfoWindowpositionTop { }

    [SettingsKey("contactsFulltextSearch"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingContactsFulltextSearch { }

    [SettingsKey("displayButtonVerlauf"), SettingsDefaultValue(true), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingDisplayButtonVerlauf { }

    [SettingsKey("extendedSpeedDialTooltipInfo"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingExtendedSpeedDialTooltipInfo { }

    /// <summary>
    /// This is one of only two keys in this file kept in the registry, along with skin. It defaults
    /// to null.
    /// </summary>
    [SettingsKey("language"), SettingsDefaultValue(null), SettingsStoreTarget(StoreTargetType.Registry), SettingsValueType(typeof(string))]
    public class SettingLanguage { }

    /// <summary>
    /// A local boolean that stays separate from the level keys below; it starts as false.
    /// </summary>
    [SettingsKey("logChatLib"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(bool))]
    public class SettingLogChatLib { }

    /// <summary>
    /// The level is stored as a string with default "Info", while ILoggerService.Configure takes
    /// its level as Enum?.
    /// </summary>
    [SettingsKey("logLevel"), SettingsDefaultValue("Info"), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(string))]
    public class SettingLogLevel { }

    /// <summary>
    /// This is an int with default 0, the same type as the level argument of
    /// ILoggerService.DebugEx.
    /// </summary>
    [SettingsKey("logLevelBeyondDebug"), SettingsDefaultValue(0), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingLogLevelBeyondDebug { }

    /// <summary>
    /// This is an int with default 15, the same type as the logfilesize parameter of
    /// ILoggerService.Configure.
    /// </summary>
    [SettingsKey("logfileSize"), SettingsDefaultValue(15), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingLogfileSize { }

    /// <summary>
    /// This key and logoUrl default to an empty string rather than null, and both are kept on the
    /// server.
    /// </summary>
    [SettingsKey("logoSource"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingLogoSource { }

    [SettingsKey("logoUrl"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingLogoUrl { }

    /// <summary>
    /// This is a local flag that defaults to true.
    /// </summary>
    [SettingsKey("minimizeInsteadOfClose"), SettingsDefaultValue(true), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(bool))]
    public class SettingMinimizeInsteadOfClose { }

    [SettingsKey("noAudio"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingNoAudio { }

    /// <summary>
    /// This is an int with default 0, so any timestamp stored here is limited to the int range.
    /// </summary>
    [SettingsKey("offlineMessageTimestamp"), SettingsDefaultValue(0), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingOfflineMessageTimestamp { }

    [SettingsKey("preventCallNotificationWindow"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingPreventCallNotificationWindow { }

    /// <summary>
    /// rememberPosition defaults to false, while saveWindowPositionAndSize below defaults to true.
    /// They are two separate local flags.
    /// </summary>
    [SettingsKey("rememberPosition"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(bool))]
    public class SettingRememberPosition { }

    [SettingsKey("saveWindowPositionAndSize"), SettingsDefaultValue(true), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(bool))]
    public class SettingSaveWindowPositionAndSize { }

    [SettingsKey("showAppClosePepStateMessage"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingShowAppClosePepStateMessage { }

    [SettingsKey("showLogo"), SettingsDefaultValue(true), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingShowLogo { }

    /// <summary>
    /// This is an int with default 3, kept locally and apart from the logLevel string key.
    /// </summary>
    [SettingsKey("sipLoglevel"), SettingsDefaultValue(3), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingSipLoglevel { }

    /// <summary>
    /// This is the second registry key in the file. Its default is an empty string, whereas
    /// language defaults to null.
    /// </summary>
    [SettingsKey("skin"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.Registry), SettingsValueType(typeof(string))]
    public class SettingSkin { }

    /// <summary>
    /// This count defaults to 8. The orientation key below is an int with default 0, and both are
    /// kept on the server.
    /// </summary>
    [SettingsKey("speeddialsInOrientationCount"), SettingsDefaultValue(8), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingSpeeddialsInOrientationCount { }

    [SettingsKey("speeddialsOrientation"), SettingsDefaultValue(0), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingSpeeddialsOrientation { }

    /// <summary>
    /// Both support email keys default to an empty string.
    /// </summary>
    [SettingsKey("supportEmailAddress"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingSupportEmailAddress { }

    [SettingsKey("supportEmailName"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingSupportEmailName { }

    /// <summary>
    /// This is a server-side flag that defaults to true.
    /// </summary>
    [SettingsKey("taskbarFlashing"), SettingsDefaultValue(true), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingTaskbarFlashing { }

    [SettingsKey("useLocationInfo"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingUseLocationInfo { }

    /// <summary>
    /// The four window keys, Height, Left, Top and Width, default to null even though each declares
    /// int as its value type. They are kept in the local database.
    /// </summary>
    [SettingsKey("windowHeight"), SettingsDefaultValue(null), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingWindowHeight { }

    [SettingsKey("windowLeft"), SettingsDefaultValue(null), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingWindowLeft { }

    [SettingsKey("windowTop"), SettingsDefaultValue(null), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingWindowTop { }

    [SettingsKey("windowWidth"), SettingsDefaultValue(null), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingWindowWidth { }
}
