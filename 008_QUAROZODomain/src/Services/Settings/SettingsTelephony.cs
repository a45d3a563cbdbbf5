/*
 * Declares telephony, SIP, RTP, audio device, call recording, CTI, ringing, video and call history
 * settings as empty classes. Each class carries its key, default, store target and, for all but
 * the three audio device entries, a value type in attributes. Ports, file paths, devices and a few
 * per-machine flags are kept in the local database, while most other entries are kept on the
 * server. Some class names differ from their key strings, and the key string is what identifies
 * the stored entry.
 */
using QUAROZO.Domain.Models.Settings;
using QUAROZO.Domain.Models.Settings.Attributes;

namespace QUAROZO.Domain.Services.Settings
{
    // Setting keys for telephony, SIP, audio, CTI and call history: each class names one entry of Settings (key, default, store target, value type).

    [SettingsKey("activateCallRecordingAnnouncement"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingActivateCallRecordingAnnouncement { }

    /// <summary>
    /// This flag and askForCtiOrAppCall below are server flags that default to false.
    /// </summary>
    [SettingsKey("answerCtiCall"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingAnswerCtiCall { }

    [SettingsKey("askForCtiOrAppCall"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingAskForCtiOrAppCall { }

    /// <summary>
    /// The default is one comma-separated string listing opus, G722, PCMA and PCMU in that order,
    /// each followed by the same suffix, and it is kept on the server.
    /// </summary>
    [SettingsKey("audioCodecs"), SettingsDefaultValue("opus(T),G722(T),PCMA(T),PCMU(T)"), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingAudioCodecs { }

    /// <summary>
    /// The three audio device keys default to null, are kept locally, and are the only entries in
    /// this file with no SettingsValueType attribute.
    /// </summary>
    [SettingsKey("audioPlaybackDevice"), SettingsDefaultValue(null), SettingsStoreTarget(StoreTargetType.DatabaseLocal)]
    public class SettingAudioPlaybackDevice { }

    [SettingsKey("audioRecordingDevice"), SettingsDefaultValue(null), SettingsStoreTarget(StoreTargetType.DatabaseLocal)]
    public class SettingAudioRecordingDevice { }

    [SettingsKey("audioRingtoneDevice"), SettingsDefaultValue(null), SettingsStoreTarget(StoreTargetType.DatabaseLocal)]
    public class SettingAudioRingtoneDevice { }

    /// <summary>
    /// The two announcement file keys and the recordings folder key are local strings that default
    /// to an empty string.
    /// </summary>
    [SettingsKey("callRecordingsAnnouncementEndFile"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(string))]
    public class SettingCallRecordingsAnnouncementEndFile { }

    [SettingsKey("callRecordingsAnnouncementStartFile"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(string))]
    public class SettingCallRecordingsAnnouncementStartFile { }

    [SettingsKey("callRecordingsFolder"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(string))]
    public class SettingCallRecordingsFolder { }

    /// <summary>
    /// This is a local int with default 0.
    /// </summary>
    [SettingsKey("callhistoryFilter"), SettingsDefaultValue(0), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingCallhistoryFilter { }

    /// <summary>
    /// The stored key is "calllistRefreshDelay", not the class name. The default is the int 5000.
    /// </summary>
    [SettingsKey("calllistRefreshDelay"), SettingsDefaultValue(5000), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingCallhistoryRefreshDelay { }

    /// <summary>
    /// The transport is kept as the string "UDP", not as an enum or int.
    /// </summary>
    [SettingsKey("connectionType"), SettingsDefaultValue("UDP"), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingConnectionType { }

    /// <summary>
    /// Both CTI device keys are server strings that default to an empty string.
    /// </summary>
    [SettingsKey("ctiDevice"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingCtiDevice { }

    [SettingsKey("ctiDeviceABCD"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingCtiDeviceABCD { }

    /// <summary>
    /// This is an int with default 2.
    /// </summary>
    [SettingsKey("ctiSignal"), SettingsDefaultValue(2), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingCtiSignal { }

    /// <summary>
    /// The recording, alerting and ringing disable flags in this group all default to false.
    /// </summary>
    [SettingsKey("deactivateCallRecordings"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingDeactivateCallRecordings { }

    [SettingsKey("disableAlertingWhileCTI"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingDisableAlertingWhileCTI { }

    [SettingsKey("disableRinging"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingDisableRinging { }

    [SettingsKey("disableRingingVMplayer"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingDisableRingingVMplayer { }

    [SettingsKey("displayCtiInCall"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingDisplayCtiInCall { }

    /// <summary>
    /// enableSRTP and showSRTPSetting further down are separate server flags, and both default to
    /// false.
    /// </summary>
    [SettingsKey("enableSRTP"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingEnableSRTP { }

    /// <summary>
    /// This is a server flag that defaults to true.
    /// </summary>
    [SettingsKey("enableSipNameUTF8Decoding"), SettingsDefaultValue(true), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingEnableSipNameUTF8Decoding { }

    [SettingsKey("enableVideo"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingEnableVideo { }

    [SettingsKey("forceCTI"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingForceCTI { }

    /// <summary>
    /// This is a local int with default 100.
    /// </summary>
    [SettingsKey("gainLevelMicrophone"), SettingsDefaultValue(100), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingGainLevelMicrophone { }

    /// <summary>
    /// This is a server int with default 0.
    /// </summary>
    [SettingsKey("ipTranslationMode"), SettingsDefaultValue(0), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingIpTranslationMode { }

    [SettingsKey("isCti"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingIsCti { }

    /// <summary>
    /// The listener port and SIP port keys both default to 5060, the standard SIP port. Their use
    /// flags, useManualListenerPort and useManualSipPort, default to false, and all four are local.
    /// </summary>
    [SettingsKey("manualListenerPort"), SettingsDefaultValue(5060), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingManualListenerPort { }

    [SettingsKey("manualSipPort"), SettingsDefaultValue(5060), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(int))]
    public class SettingManualSipPort { }

    /// <summary>
    /// The key is all lower case, and the default is the int 4.
    /// </summary>
    [SettingsKey("maxinternlength"), SettingsDefaultValue(4), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingMaxInternLength { }

    [SettingsKey("notifySoundFile"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(string))]
    public class SettingNotifySoundFile { }

    /// <summary>
    /// The item count defaults to 200, while timecallhistoryitems defaults to -1, the only negative
    /// default in this file.
    /// </summary>
    [SettingsKey("numcallhistoryitems"), SettingsDefaultValue(200), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingNumCallhistoryItems { }

    /// <summary>
    /// The prefix "*8" is kept as a string because an int cannot hold the asterisk.
    /// </summary>
    [SettingsKey("pickupPrefix"), SettingsDefaultValue("*8"), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingPickupPrefix { }

    /// <summary>
    /// Notify sound playing is a server flag with default true, while the sound file key above is
    /// local.
    /// </summary>
    [SettingsKey("playNotifySound"), SettingsDefaultValue(true), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingPlayNotifySound { }

    [SettingsKey("preventCallWaiting"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingPreventCallWaiting { }

    /// <summary>
    /// Both ringtone file keys are local strings that default to an empty string.
    /// </summary>
    [SettingsKey("ringtoneFileExtern"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(string))]
    public class SettingRingtoneFileExtern { }

    [SettingsKey("ringtoneFileIntern"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(string))]
    public class SettingRingtoneFileIntern { }

    /// <summary>
    /// The RTP range defaults to 10000 up to 20000, held in two separate keys. useManualRtpPorts
    /// defaults to false and is kept on the server, unlike the manual SIP port flags.
    /// </summary>
    [SettingsKey("rtpPortFrom"), SettingsDefaultValue(10000), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingRtpPortFrom { }

    [SettingsKey("rtpPortTo"), SettingsDefaultValue(20000), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingRtpPortTo { }

    [SettingsKey("showSRTPSetting"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingShowSRTPSetting { }

    [SettingsKey("signalBusyNumberInput"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingSignalBusyNumberInput { }

    [SettingsKey("signalBusyVMplayer"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingSignalBusyVMplayer { }

    /// <summary>
    /// The proxy address defaults to an empty string and the port to 5060. useSipProxy defaults to
    /// false.
    /// </summary>
    [SettingsKey("sipProxyAddress"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingSipProxyAddress { }

    [SettingsKey("sipProxyPort"), SettingsDefaultValue(5060), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingSipProxyPort { }

    /// <summary>
    /// This is a server string that defaults to an empty string.
    /// </summary>
    [SettingsKey("stunServer"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingStunServer { }

    [SettingsKey("tapiNumberFormat"), SettingsDefaultValue(""), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(string))]
    public class SettingTapiNumberFormat { }

    [SettingsKey("timecallhistoryitems"), SettingsDefaultValue(-1), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingTimeCallhistoryItems { }

    /// <summary>
    /// This is a server int with default 300.
    /// </summary>
    [SettingsKey("timeToReRegister"), SettingsDefaultValue(300), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingTimeToReRegister { }

    [SettingsKey("useManualListenerPort"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(bool))]
    public class SettingUseManualListenerPort { }

    [SettingsKey("useManualRtpPorts"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingUseManualRtpPorts { }

    [SettingsKey("useManualSipPort"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseLocal), SettingsValueType(typeof(bool))]
    public class SettingUseManualSipPort { }

    [SettingsKey("useSipProxy"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingUseSipProxy { }

    /// <summary>
    /// Both video auto flags default to false. The bitrate defaults to 512 and the frame rate to
    /// 15, and enableVideo above also defaults to false.
    /// </summary>
    [SettingsKey("videoAutoReceive"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingVideoAutoReceive { }

    [SettingsKey("videoAutoTransmit"), SettingsDefaultValue(false), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(bool))]
    public class SettingVideoAutoTransmit { }

    [SettingsKey("videoBitrate"), SettingsDefaultValue(512), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingVideoBitrate { }

    [SettingsKey("videoFramesPerSecond"), SettingsDefaultValue(15), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingVideoFramesPerSecond { }

    /// <summary>
    /// Both low-level warning limits are server ints with default 5.
    /// </summary>
    [SettingsKey("warningLowAudioLevelLimit"), SettingsDefaultValue(5), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingWarningLowAudioLevelLimit { }

    [SettingsKey("warningLowMicrophoneLevelLimit"), SettingsDefaultValue(5), SettingsStoreTarget(StoreTargetType.DatabaseServer), SettingsValueType(typeof(int))]
    public class SettingWarningLowMicrophoneLevelLimit { }
}
