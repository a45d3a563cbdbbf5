/*
 * Declares settings for presence, subscriptions, idle and screen-lock away, Outlook presence,
 * redirect profiles and start and close status as empty classes. Each class carries its key,
 * default, store target and value type in attributes. All entries in this file are kept in the
 * server database. Strings default to an empty string, except for the redirect profile keys.
 */
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Models.Settings.Attributes;

namespace QUAROZO.Domain.Services.Settings
{
    // Setting keys for chat, presence, Outlook presence and redirection profiles: each class names one entry of Settings (key, default, store target, value type).

    [SettingsKey("autoOnPhone"), SettingsDefaultValue(true), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingAutoOnPhone { }

    /// <summary>
    /// Of the three auto-subscription flags, All defaults to false, while Customer and Webphone
    /// default to true.
    /// </summary>
    [SettingsKey("autoSubscriptionAll"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingAutoSubscriptionAll { }

    [SettingsKey("autoSubscriptionCustomer"), SettingsDefaultValue(true), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingAutoSubscriptionCustomer { }

    [SettingsKey("autoSubscriptionWebphone"), SettingsDefaultValue(true), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingAutoSubscriptionWebphone { }

    /// <summary>
    /// This is the master Outlook presence flag, which defaults to false. The Outlook status and
    /// text keys below default to an empty string, and the show flags default to false.
    /// </summary>
    [SettingsKey("enableOutlookPresence"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingEnableOutlookPresence { }

    /// <summary>
    /// This is a server flag that defaults to false.
    /// </summary>
    [SettingsKey("forceAutoRedirectProfiles"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingForceAutoRedirectProfiles { }

    /// <summary>
    /// The idle away flag defaults to true. Its message key defaults to an empty string, and its
    /// time key defaults to the int 10, with no unit given.
    /// </summary>
    [SettingsKey("idleAutoAway"), SettingsDefaultValue(true), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingIdleAutoAway { }

    [SettingsKey("idleAutoAwayMessage"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingIdleAutoAwayMessage { }

    [SettingsKey("idleAutoAwayTime"), SettingsDefaultValue(10), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingIdleAutoAwayTime { }

    /// <summary>
    /// This is an int with default 2.
    /// </summary>
    [SettingsKey("imFeatureMode"), SettingsDefaultValue(2), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingImFeatureMode { }

    [SettingsKey("outlookPresenceIMStatus"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingOutlookPresenceIMStatus { }

    [SettingsKey("outlookPresenceIMText"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingOutlookPresenceIMText { }

    /// <summary>
    /// The Private text key is separate from the plain IMText key above, and both start empty.
    /// </summary>
    [SettingsKey("outlookPresenceIMTextPrivate"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingOutlookPresenceIMTextPrivate { }

    [SettingsKey("outlookPresenceShowDateTime"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingOutlookPresenceShowDateTime { }

    [SettingsKey("outlookPresenceShowDetails"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingOutlookPresenceShowDetails { }

    [SettingsKey("outlookPresenceShowEndTime"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingOutlookPresenceShowEndTime { }

    [SettingsKey("outlookPresenceShowFree"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingOutlookPresenceShowFree { }

    [SettingsKey("outlookPresenceShowPrivate"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingOutlookPresenceShowPrivate { }

    /// <summary>
    /// All default messages are held in a single string key, which starts empty.
    /// </summary>
    [SettingsKey("pepDefaultMessages"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingPepDefaultMessages { }

    /// <summary>
    /// All nine redirect profile keys, from ApplicationStart to OutlookAppointment, share the same
    /// marker string as their default. Code comparing against it has to use the exact text,
    /// including the asterisks.
    /// </summary>
    [SettingsKey("redirectProfileApplicationStart"), SettingsDefaultValue("**Dont_Touch_Current_Redirection**"), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingRedirectProfileApplicationStart { }

    [SettingsKey("redirectProfileApplicationStop"), SettingsDefaultValue("**Dont_Touch_Current_Redirection**"), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingRedirectProfileApplicationStop { }

    [SettingsKey("redirectProfileAutoAvailable"), SettingsDefaultValue("**Dont_Touch_Current_Redirection**"), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingRedirectProfileAutoAvailable { }

    [SettingsKey("redirectProfileAutoAwayInactive"), SettingsDefaultValue("**Dont_Touch_Current_Redirection**"), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingRedirectProfileAutoAwayInactive { }

    [SettingsKey("redirectProfileAutoAwayScreenlock"), SettingsDefaultValue("**Dont_Touch_Current_Redirection**"), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingRedirectProfileAutoAwayScreenlock { }

    [SettingsKey("redirectProfileManualAvailable"), SettingsDefaultValue("**Dont_Touch_Current_Redirection**"), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingRedirectProfileManualAvailable { }

    [SettingsKey("redirectProfileManualAway"), SettingsDefaultValue("**Dont_Touch_Current_Redirection**"), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingRedirectProfileManualAway { }

    [SettingsKey("redirectProfileManualDnd"), SettingsDefaultValue("**Dont_Touch_Current_Redirection**"), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingRedirectProfileManualDnd { }

    [SettingsKey("redirectProfileOutlookAppointment"), SettingsDefaultValue("**Dont_Touch_Current_Redirection**"), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingRedirectProfileOutlookAppointment { }

    /// <summary>
    /// The stored key is "redirectSettingsPollingTime", not the class name. The default is the int
    /// 5.
    /// </summary>
    [SettingsKey("redirectSettingsPollingTime"), SettingsDefaultValue(5), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingRedirectSettingsPollIntervalMinutes { }

    /// <summary>
    /// Screen-lock away defaults to true, and its message key below starts as an empty string.
    /// </summary>
    [SettingsKey("screenlockAutoAway"), SettingsDefaultValue(true), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingScreenlockAutoAway { }

    [SettingsKey("screenlockAutoAwayMessage"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingScreenlockAutoAwayMessage { }

    /// <summary>
    /// The close status is held in three keys: a flag (default false), a message (default empty)
    /// and an int status with default 0.
    /// </summary>
    [SettingsKey("statusOnClose"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingStatusOnClose { }

    [SettingsKey("statusOnCloseMessage"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingStatusOnCloseMessage { }

    [SettingsKey("statusOnCloseStatus"), SettingsDefaultValue(0), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingStatusOnCloseStatus { }

    /// <summary>
    /// The start status uses a flag and a message key, with the same defaults as the close keys
    /// above.
    /// </summary>
    [SettingsKey("statusOnStart"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingStatusOnStart { }

    [SettingsKey("statusOnStartMessage"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingStatusOnStartMessage { }
}
