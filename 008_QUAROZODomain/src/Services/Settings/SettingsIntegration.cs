/*
 * Declares settings for DATEV commits, Busylight colours, call center queues, callback and Kuando
 * ringing as empty classes. Each class carries its key, default, store target and value type in
 * attributes. In this file, the DATEV, Busylight and Kuando keys are local, while the call center
 * and callback keys are on the server.
 */
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Models.Settings.Attributes;

namespace QUAROZO.Domain.Services.Settings
{
    // Setting keys for call center, callback, DATEV and Busylight: each class names one entry of Settings (key, default, store target, value type).

    [SettingsKey("autoCommitDatev"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(bool))]
    public class SettingAutoCommitDatev { }

    /// <summary>
    /// Like autoCommitDatev above, this is a local flag that defaults to false.
    /// </summary>
    [SettingsKey("autoCommitDatevOnlyAdressaten"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(bool))]
    public class SettingAutoCommitDatevOnlyAdressaten { }

    /// <summary>
    /// All five Busylight colour keys (Available, Away, Dnd, InCall, Ringing) are local ints that
    /// default to int.MinValue, the smallest int, rather than to a colour-like number.
    /// </summary>
    [SettingsKey("busylightColorAvailable"), SettingsDefaultValue(int.MinValue), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingBusylightColorAvailable { }

    [SettingsKey("busylightColorAway"), SettingsDefaultValue(int.MinValue), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingBusylightColorAway { }

    [SettingsKey("busylightColorDnd"), SettingsDefaultValue(int.MinValue), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingBusylightColorDnd { }

    [SettingsKey("busylightColorInCall"), SettingsDefaultValue(int.MinValue), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingBusylightColorInCall { }

    [SettingsKey("busylightColorRinging"), SettingsDefaultValue(int.MinValue), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingBusylightColorRinging { }

    /// <summary>
    /// This is a server flag, and the time key below is an int with default 30. No unit is stated
    /// in these attributes.
    /// </summary>
    [SettingsKey("callCenterAutoRework"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingCallCenterAutoRework { }

    [SettingsKey("callCenterAutoReworkTime"), SettingsDefaultValue(30), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingCallCenterAutoReworkTime { }

    /// <summary>
    /// All four queue login and logout flags default to false and are kept on the server.
    /// </summary>
    [SettingsKey("callCenterLoginQueuesOnStart"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingCallCenterLoginQueuesOnStart { }

    [SettingsKey("callCenterLogoutQueuesOnQuit"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingCallCenterLogoutQueuesOnQuit { }

    /// <summary>
    /// This key and the next one use a lower-case l in "login" and "logout", unlike the two keys
    /// above. The strings must stay exactly as written to keep pointing at the same stored entries.
    /// </summary>
    [SettingsKey("callCenterloginQueuesOnScreenunlock"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingCallCenterloginQueuesOnScreenunlock { }

    [SettingsKey("callCenterlogoutQueuesOnScreenlock"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingCallCenterlogoutQueuesOnScreenlock { }

    /// <summary>
    /// All five callback keys are server strings that default to an empty string.
    /// </summary>
    [SettingsKey("callbackAction"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingCallbackAction { }

    [SettingsKey("callbackChatAddress"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingCallbackChatAddress { }

    [SettingsKey("callbackEmailAddress"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingCallbackEmailAddress { }

    [SettingsKey("callbackEmailSubject"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingCallbackEmailSubject { }

    [SettingsKey("callbackEmailText"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingCallbackEmailText { }

    /// <summary>
    /// The three Kuando keys are local: a flag with default false, a sound name string, and an int
    /// volume.
    /// </summary>
    [SettingsKey("kuandoPlayRingingSound"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(bool))]
    public class SettingKuandoPlayRingingSound { }

    /// <summary>
    /// The default is the string "OpenOffice", stored as the sound name.
    /// </summary>
    [SettingsKey("kuandoRingingSound"), SettingsDefaultValue("OpenOffice"), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(string))]
    public class SettingKuandoRingingSound { }

    /// <summary>
    /// This is an int with default 2, kept in the local database.
    /// </summary>
    [SettingsKey("kuandoRingingSoundVolume"), SettingsDefaultValue(2), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingKuandoRingingSoundVolume { }
}
