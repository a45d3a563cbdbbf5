using System;
using System.Xml.Serialization;
using System.Reflection;
using System.Collections.Generic;
using QUAROZO.Domain.Services.Logging;

namespace WinClient.Model
{
	/// <summary>
	/// Skin is the root object that XmlSerializer reads from a skin XML file. Name and Version come
	/// from attributes on the root element, and each section class below is filled from a child
	/// element of the same name. The SVG_ properties are not read from XML at all: each one builds
	/// an icon file path from SkinPath when it is read. Because those getters have no setter,
	/// XmlSerializer skips them, and they never appear in a serialized skin.
	/// </summary>
	public class Skin
	{
		/// <summary>
		/// SkinPath has no Xml attribute, so as a public read/write property XmlSerializer maps it
		/// to an element named SkinPath. Every SVG_ getter puts it in front of a file name by plain
		/// concatenation, with no separator added. It must therefore end with a directory
		/// separator: "Skins/Blue/" gives "Skins/Blue/buttonBarPhone.svg", while "Skins/Blue" gives
		/// "Skins/BluebuttonBarPhone.svg". If it is null, C# concatenation treats it as empty and
		/// each getter returns the bare file name.
		/// </summary>
		public string SkinPath { get; set; }

		/// <summary>
		/// Each getter builds its path again on every read, so setting SkinPath after loading
		/// changes every icon path at once. No getter caches the result or checks that the file
		/// exists, so a missing asset only shows up where the path is used.
		/// </summary>
		public string SVG_ButtonBarCallCenter
		{
			get { return SkinPath + "buttonBarCallcenter.svg"; }
		}

		public string SVG_ButtonBarLogout
		{
			get { return SkinPath + "buttonBarLogout.svg"; }
		}

		public string SVG_ButtonBarPhone
		{
			get { return SkinPath + "buttonBarPhone.svg"; }
		}

		public string SVG_ButtonBarCallhistory
		{
			get { return SkinPath + "buttonBarCallhistory.svg"; }
		}

		public string SVG_ButtonBarContacts
		{
			// The file name returned here is buttonBarContact.svg, singular, while the property
			// name is plural. The asset on disk must match this string, not the property name.
			get { return SkinPath + "buttonBarContact.svg"; }
		}

		public string SVG_ButtonBarChat
		{
			get { return SkinPath + "buttonBarChat.svg"; }
		}

		public string SVG_ButtonBarHistory
		{
			// SVG_ButtonBarHistory and SVG_ButtonBarCallhistory point at two separate files,
			// buttonBarHistory.svg and buttonBarCallhistory.svg. Swapping one asset does not
			// affect the other.
			get { return SkinPath + "buttonBarHistory.svg"; }
		}

		public string SVG_ButtonBarSettings
		{
			get { return SkinPath + "buttonBarSettings.svg"; }
		}

		public string SVG_ConferenceControlItem
		{
			get { return SkinPath + "conferenceControlItem.svg"; }
		}

		public string SVG_ConferenceMemberItem
		{
			get { return SkinPath + "conferenceMemberItem.svg"; }
		}

		public string SVG_CallControlItem
		{
			get { return SkinPath + "callControlItem.svg"; }
		}

		public string SVG_CallControlItemAcceptCall
		{
			get { return SkinPath + "callControlItemAcceptCall.svg"; }
		}

		public string SVG_CallControlItemHangup
		{
			get { return SkinPath + "callControlItemHangup.svg"; }
		}

		public string SVG_CallControlConferenceItemHangup
		{
			// The conference hangup icon has its own file, separate from callControlItemHangup.svg
			// used by SVG_CallControlItemHangup. A skin must supply both.
			get { return SkinPath + "callControlConferenceItemHangup.svg"; }
		}

		public string SVG_CallControlItemHoldAndAnswer
		{
			get { return SkinPath + "callControlItemHoldAndAnswer.svg"; }
		}

		public string SVG_CallControlItemForward
		{
			get { return SkinPath + "callControlItemForward.svg"; }
		}

		public string SVG_CallControlItemRecord
		{
			get { return SkinPath + "callControlItemRecord.svg"; }
		}

		public string SVG_CallControlItemCallback
		{
			get { return SkinPath + "callControlItemCallback.svg"; }
		}      

		public string SVG_CallControlItemCallCenter
		{
			get { return SkinPath + "callControlItemCallCenter.svg"; }
		}

		public string SVG_Numberfield
		{
			get { return SkinPath + "numberfield.svg"; }
		}

		public string SVG_Conference
		{
			get { return SkinPath + "conference.svg"; }
		}

		public string SVG_MuteOn
		{
			// muteOn.svg is separate from quickSettingsMuteOn.svg and quickSettingsMuteOff.svg
			// further down. Changing one does not restyle the others.
			get { return SkinPath + "muteOn.svg"; }
		}

		public string SVG_HoldAndAnswer
		{
			get { return SkinPath + "holdAndAnswer.svg"; }
		}

		public string SVG_BackArrow
		{
			get { return SkinPath + "backArrow.svg"; }
		}

		public string SVG_DialogError
		{
			get { return SkinPath + "dialogError.svg"; }
		}

		public string SVG_Edit
		{
			get { return SkinPath + "edit.svg"; }
		}

		public string SVG_Delete
		{
			get { return SkinPath + "delete.svg"; }
		}
		
		public string SVG_DeleteContacts
		{
			get { return SkinPath + "deleteContacts.svg"; }
		}

		public string SVG_DeleteRedirection
		{
			get { return SkinPath + "deleteRedirection.svg"; }
		}
		
		public string SVG_DeleteLoginProfile
		{
			get { return SkinPath + "deleteLoginProfile.svg"; }
		}

		public string SVG_ArrowDown
		{
			get { return SkinPath + "arrowDown.svg"; }
		}

		public string SVG_PickupPossible
		{
			get { return SkinPath + "pickupPossible.svg"; }
		}

		public string SVG_MakeCall
		{
			get { return SkinPath + "makeCall.svg"; }
		}

		public string SVG_InfoRedirection
		{
			get { return SkinPath + "infoRedirection.svg"; }
		}

		public string SVG_RedirectionUnaccessibleNumber
		{
			get { return SkinPath + "redirectionUnaccessibleNumber.svg"; }
		}

		public string SVG_RedirectionUnaccessibleVoicebox
		{
			get { return SkinPath + "redirectionUnaccessibleVoicebox.svg"; }
		}

		public string SVG_RedirectionBusyNumber
		{
			get { return SkinPath + "redirectionBusyNumber.svg"; }
		}

		public string SVG_RedirectionBusyVoicebox
		{
			get { return SkinPath + "redirectionBusyVoicebox.svg"; }
		}

		public string SVG_CallHistoryCall
		{
			get { return SkinPath + "callHistoryCall.svg"; }
		}

		public string SVG_CallHistoryCopyNumber
		{
			get { return SkinPath + "callHistoryCopyNumber.svg"; }
		}

		public string SVG_CallHistoryEmail
		{
			get { return SkinPath + "callHistoryEmail.svg"; }
		}

		public string SVG_CallHistoryTypeIncomingCall
		{
			get { return SkinPath + "callHistoryTypeIncomingCall.svg"; }
		}

		public string SVG_CallHistoryTypeOutgoingCall
		{
			get { return SkinPath + "callHistoryTypeOutgoingCall.svg"; }
		}

		public string SVG_CallHistoryTypeMissedCall
		{
			get { return SkinPath + "callHistoryTypeMissedCall.svg"; }
		}

		public string SVG_CallHistoryTypeVoicemail
		{
			get { return SkinPath + "callHistoryTypeVoicemail.svg"; }
		}

		public string SVG_QuickSettingsSpeaker
		{
			get { return SkinPath + "quickSettingsSpeaker.svg"; }
		}

		public string SVG_QuickSettingsMuteOn
		{
			get { return SkinPath + "quickSettingsMuteOn.svg"; }
		}

		public string SVG_QuickSettingsMuteOff
		{
			get { return SkinPath + "quickSettingsMuteOff.svg"; }
		}

		public string SVG_AudioProfileSpeaker
		{
			get { return SkinPath + "audioProfileSpeaker.svg"; }
		}

		public string SVG_AudioProfileMicrophone
		{
			get { return SkinPath + "audioProfileMicrophone.svg"; }
		}

		public string SVG_AudioProfileRingtone
		{
			get { return SkinPath + "audioProfileRingtone.svg"; }
		}

		public string SVG_PresenceMenuCheckmarkAvailable
		{
			get { return SkinPath + "presenceMenuCheckmarkAvailable.svg"; }
		}

		public string SVG_PresenceMenuCheckmarkAway
		{
			get { return SkinPath + "presenceMenuCheckmarkAway.svg"; }
		}

		public string SVG_PresenceMenuCheckmarkDnd
		{
			get { return SkinPath + "presenceMenuCheckmarkDnd.svg"; }
		}

		public string SVG_PresenceMenuConnectionOk
		{
			get { return SkinPath + "presenceMenuConnectionOk.svg"; }
		}

		public string SVG_PresenceMenuConnectionError
		{
			get { return SkinPath + "presenceMenuConnectionError.svg"; }
		}

		public string SVG_PresenceMenuConnectionRefresh
		{
			get { return SkinPath + "presenceMenuConnectionRefresh.svg"; }
		}

		public string SVG_ContactDetailsCall
		{
			get { return SkinPath + "contactDetailsCall.svg"; }
		}

		public string SVG_ContactDetailsLink
		{
			get { return SkinPath + "contactDetailsLink.svg"; }
		}

		public string SVG_TimelineBack
		{
			get { return SkinPath + "timelineBack.svg"; }
		}

		public string SVG_TimelineFilter
		{
			get { return SkinPath + "timelineFilter.svg"; }
		}

		public string SVG_TimelineLock
		{
			get { return SkinPath + "timelineLock.svg"; }
		}

		public string SVG_TimelineLockOpen
		{
			get { return SkinPath + "timelineLockOpen.svg"; }
		}

		public string SVG_TimelineSend
		{
			get { return SkinPath + "timelineSend.svg"; }
		}

		public string SVG_TimelineDial
		{
			get { return SkinPath + "timelineDial.svg"; }
		}

		public string SVG_ChatSearch
		{
			get { return SkinPath + "chatSearch.svg"; }
		}

		public string SVG_ChatSearchBack
		{
			get { return SkinPath + "chatSearchBack.svg"; }
		}

		public string SVG_ContactsClearSearch
		{
			get { return SkinPath + "contactsClearSearch.svg"; }
		}

		public string SVG_ContactsCall
		{
			get { return SkinPath + "contactsCall.svg"; }
		}

		public string SVG_CallCenterLogin
		{
			get { return SkinPath + "callCenterLogin.svg"; }
		}

		public string SVG_CallCenterLogout
		{
			get { return SkinPath + "callCenterLogout.svg"; }
		}

		public string SVG_CallCenterPause
		{
			get { return SkinPath + "callCenterPause.svg"; }
		}

		public string SVG_CallCenterUnpause
		{
			get { return SkinPath + "callCenterUnpause.svg"; }
		}

		public string SVG_CallCenterRework
		{
			get { return SkinPath + "callCenterRework.svg"; }
		}

		public string SVG_CallCenterMinimize
		{
			get { return SkinPath + "callCenterMinimize.svg"; }
		}

		public string SVG_CallCenterQueueCallback
		{
			get { return SkinPath + "callCenterQueueCallback.svg"; }
		}

		public string SVG_CallCenterQueueCallbackNone
		{
			// These four callback-state getters use file names starting with queueCallback,
			// without the callCenter prefix that their property names carry. The files must sit
			// directly under SkinPath under these shorter names.
			get { return SkinPath + "queueCallbackNone.svg"; }
		}

		public string SVG_CallCenterQueueCallbackRequested
		{
			get { return SkinPath + "queueCallbackRequested.svg"; }
		}

		public string SVG_CallCenterQueueCallbackInProgress
		{
			get { return SkinPath + "queueCallbackInProgress.svg"; }
		}

		public string SVG_CallCenterQueueCallbackCompleted
		{
			get { return SkinPath + "queueCallbackCompleted.svg"; }
		}

		public string SVG_CallCenterQueueLogin
		{
			get { return SkinPath + "callCenterQueueLogin.svg"; }
		}

		public string SVG_CallCenterQueueLogout
		{
			get { return SkinPath + "callCenterQueueLogout.svg"; }
		}

		public string SVG_CallCenterQueuePause
		{
			get { return SkinPath + "callCenterQueuePause.svg"; }
		}

		public string SVG_CallCenterQueueUnpause
		{
			get { return SkinPath + "callCenterQueueUnpause.svg"; }
		}

		public string SVG_CallCenterQueueRework
		{
			get { return SkinPath + "callCenterQueueRework.svg"; }
		}

		public string SVG_CallCenterClose
		{
			get { return SkinPath + "callCenterClose.svg"; }
		}

		public string SVG_CallCenterAutoReworkUnpause
		{
			get { return SkinPath + "callCenterAutoReworkUnpause.svg"; }
		}

		public string SVG_SettingsCommonn
		{
			// The property is named SVG_SettingsCommonn, with a doubled n, and callers must use
			// that name as it stands. The file it points to is settingsCommon.svg, with one n.
			get { return SkinPath + "settingsCommon.svg"; }
		}

		public string SVG_SettingsDevices
		{
			get { return SkinPath + "settingsDevices.svg"; }
		}

		public string SVG_SettingsMessaging
		{
			get { return SkinPath + "settingsMessaging.svg"; }
		}

		public string SVG_SettingsNotifications
		{
			get { return SkinPath + "settingsNotifications.svg"; }
		}

		public string SVG_SettingsTelephony
		{
			get { return SkinPath + "settingsTelephony.svg"; }
		}

		public string SVG_SettingsCallCenter
		{
			get { return SkinPath + "settingsCallCenter.svg"; }
		}

		public string SVG_SettingsRedirections
		{
			get { return SkinPath + "settingsRedirections.svg"; }
		}

		public string SVG_SettingsNetwork
		{
			get { return SkinPath + "settingsNetwork.svg"; }
		}

		public string SVG_SettingsContacts
		{
			get { return SkinPath + "settingsContacts.svg"; }
		}

		public string SVG_SettingsHotkeys
		{
			get { return SkinPath + "settingsHotkeys.svg"; }
		}

        public string SVG_SettingsAppsAndDevices
        {
            get { return SkinPath + "settingsAppsAndDevices.svg"; }
        }

		public string SVG_SettingsInfo
		{
			get { return SkinPath + "settingsInfo.svg"; }
		}

		public string SVG_SettingsConnectors
		{
			get { return SkinPath + "settingsConnectors.svg"; }
		}

		public string SVG_SettingsDatev
		{
			get { return SkinPath + "settingsDatev.svg"; }
		}

		public string SVG_SmsSend
		{
			get { return SkinPath + "smsSend.svg"; }
		}

		public string SVG_TelephonyRinging
		{
			// The five Telephony file names begin with a capital T, unlike the other file names
			// here. On a case-sensitive file system the asset names must match that capital letter
			// exactly.
			get { return SkinPath + "TelephonyRinging.svg"; }
		}

		public string SVG_TelephonyBusy
		{
			get { return SkinPath + "TelephonyBusy.svg"; }
		}

		public string SVG_TelephonyOffline
		{
			get { return SkinPath + "TelephonyOffline.svg"; }
		}

		public string SVG_TelephonyOnline
		{
			get { return SkinPath + "TelephonyOnline.svg"; }
		}

		public string SVG_TelephonyStateless
		{
			get { return SkinPath + "TelephonyStateless.svg"; }
		}

		public string SVG_CheckmarkDefault
		{
			get { return SkinPath + "checkmarkDefault.svg"; }
		}

		public string SVG_PasswordEye
		{
			get { return SkinPath + "passwordEye.svg"; }
		}

		public string SVG_PasswordEyeClosed
		{
			get { return SkinPath + "passwordEyeClosed.svg"; }
		}

		/// <summary>
		/// Like the other getters, this returns a path under SkinPath. It stays separate from
		/// settingsDatev.svg, which SVG_SettingsDatev returns.
		/// </summary>
		public string SVG_DatevKlick
		{
			get { return SkinPath + "datevKlick.svg"; }
		}

		public string SVG_SpeeddialsEdit
		{
			get { return SkinPath + "speeddialsEdit.svg"; }
		}
		
		/// <summary>
		/// This is read from the Name attribute of the root element. If the attribute is absent,
		/// the property stays null, because the constructor sets no default.
		/// </summary>
		[XmlAttribute("Name")]
		public string Name { get; set; }

		/// <summary>
		/// Version is kept as raw text. Nothing here parses or compares it, so any string in the
		/// attribute is accepted.
		/// </summary>
		[XmlAttribute("Version")]
		public string Version { get; set; }

		/// <summary>
		/// Each XmlElement string is the element name expected in the skin file, so renaming a
		/// property is safe only if the attribute string stays the same. Verlauf and Kurzwahlen are
		/// used as literal element names. When a section element is missing from the file, its
		/// property stays null, so consumers have to check for null before reading colors from a
		/// section.
		/// </summary>
		[XmlElement("Verlauf")]
		public VerlaufSkin Verlauf { get; set; }

		[XmlElement("Kurzwahlen")]
		public KurzwahlenSkin Kurzwahlen { get; set; }

		[XmlElement("Message")]
		public MessageSkin Message { get; set; }

		[XmlElement("Presence")]
		public PresenceSkin Presence { get; set; }

		[XmlElement("Contact")]
		public ContactSkin Contact { get; set; }

		[XmlElement("Chat")]
		public ChatSkin Chat { get; set; }

		[XmlElement("Common")]
		public CommonSkin Common { get; set; }

		[XmlElement("Dialog")]
		public DialogSkin Dialog { get; set; }

		[XmlElement("List")]
		public ListSkin List { get; set; }

		[XmlElement("Settings")]
		public SettingsSkin Settings { get; set; }

		[XmlElement("Telephony")]
		public TelephonySkin Telephony { get; set; }

		[XmlElement("Notifier")]
		public NotifierSkin Notifier { get; set; }

		[XmlElement("CallHistory")]
		public CallHistorySkin CallHistory { get; set; }

		[XmlElement("Contacts")]
		public ContactsSkin Contacts { get; set; }

		[XmlElement("CallCenter")]
		public CallCenterSkin CallCenter { get; set; }

		[XmlElement("Conference")]
		public ConferenceSkin Conference { get; set; }

		[XmlElement("Login")]
		public LoginSkin Login { get; set; }

		/// <summary>
		/// The property has the same name as its type, Controls, and binds to the Controls element.
		/// </summary>
		[XmlElement("Controls")]
		public Controls Controls { get; set; }

		[XmlElement("Filter")]
		public FilterSkin Filter { get; set; }

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to create the object before
		/// filling it. This one initializes nothing, so SkinPath and every section start out null
		/// until the deserializer or a caller sets them.
		/// </summary>
		public Skin()
		{
		}

		/// <summary>
		/// This logger is created once per type in a static initializer, where
		/// MethodBase.GetCurrentMethod().DeclaringType resolves to Skin. Static fields are ignored
		/// by XmlSerializer, so the logger never becomes part of the XML.
		/// </summary>
		private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}

	/// <summary>
	/// CommonSkin holds the app-wide values from the Common element. Colors are kept as raw
	/// strings, and nothing here checks their format, so deserialization accepts any text and each
	/// value is only interpreted wherever it is later converted.
	/// </summary>
	public class CommonSkin
	{
		[XmlElement("PageHeaderBackgroundColor")]
		public string PageHeaderBackgroundColor { get; set; }

		[XmlElement("PageHeaderForegroundColor")]
		public string PageHeaderForegroundColor { get; set; }

		[XmlElement("PageFooterBackgroundColor")]
		public string PageFooterBackgroundColor { get; set; }

		[XmlElement("BlockHeaderBackgroundColor")]
		public string BlockHeaderBackgroundColor { get; set; }

		[XmlElement("BlockHeaderForegroundColor")]
		public string BlockHeaderForegroundColor { get; set; }

		[XmlElement("DetailsPopupBackgroundColor")]
		public string DetailsPopupBackgroundColor { get; set; }

		[XmlElement("DetailsPopupHeaderBackgroundColor")]
		public string DetailsPopupHeaderBackgroundColor { get; set; }

		[XmlElement("DetailsPopupHeaderForegroundColor")]
		public string DetailsPopupHeaderForegroundColor { get; set; }

		[XmlElement("DetailsPopupDataBackgroundColor")]
		public string DetailsPopupDataBackgroundColor { get; set; }

		[XmlElement("DetailsPopupDataForegroundColor")]
		public string DetailsPopupDataForegroundColor { get; set; }

		[XmlElement("DetailsPopupLabelForegroundColor")]
		public string DetailsPopupLabelForegroundColor { get; set; }

		[XmlElement("DetailsPopupPresenceMarkerForegroundColor")]
		public string DetailsPopupPresenceMarkerForegroundColor { get; set; }

		[XmlElement("DetailsPopupPresenceMarkerBackgroundColor")]
		public string DetailsPopupPresenceMarkerBackgroundColor { get; set; }

		[XmlElement("WindowButtonColor")]
		public string WindowButtonColor { get; set; }

		[XmlElement("PresenceMarkerForegroundColor")]
		public string PresenceMarkerForegroundColor { get; set; }

		[XmlElement("PresenceMarkerBackgroundColor")]
		public string PresenceMarkerBackgroundColor { get; set; }

		[XmlElement("PresenceStatusTextColor")]
		public string PresenceStatusTextColor { get; set; }

		/// <summary>
		/// The three ButtonBarIconColor values cover the normal, mouse-over and highlighted states.
		/// ButtonBarActiveIconColor and ButtonBarInactiveIconColor below are separate entries, so
		/// each must be set on its own.
		/// </summary>
		[XmlElement("ButtonBarIconColor")]
		public string ButtonBarIconColor { get; set; }

		[XmlElement("ButtonBarIconColorMouseover")]
		public string ButtonBarIconColorMouseover { get; set; }

		[XmlElement("ButtonBarIconColorHighlighted")]
		public string ButtonBarIconColorHighlighted { get; set; }

		[XmlElement("ButtonBarActiveIconColor")]
		public string ButtonBarActiveIconColor { get; set; }

		[XmlElement("ButtonBarInactiveIconColor")]
		public string ButtonBarInactiveIconColor { get; set; }

		[XmlElement("BadgeBackgroundColor")]
		public string BadgeBackgroundColor { get; set; }

		[XmlElement("BadgeForegroundColor")]
		public string BadgeForegroundColor { get; set; }

		[XmlElement("PhoneBadgeColor")]
		public string PhoneBadgeColor { get; set; }

		/// <summary>
		/// Despite its name, ScrollBar holds a single string like the color entries, not a nested
		/// section.
		/// </summary>
		[XmlElement("ScrollBar")]
		public string ScrollBar { get; set; }

		[XmlElement("FocusColor")]
		public string FocusColor { get; set; }

		[XmlElement("TextLinkColor")]
		public string TextLinkColor { get; set; }

		[XmlElement("ButtonActiveBackgroundColor")]
		public string ButtonActiveBackgroundColor { get; set; }

		[XmlElement("ButtonActiveForegroundColor")]
		public string ButtonActiveForegroundColor { get; set; }

		[XmlElement("ButtonInactiveBackgroundColor")]
		public string ButtonInactiveBackgroundColor { get; set; }

		[XmlElement("ButtonInactiveForegroundColor")]
		public string ButtonInactiveForegroundColor { get; set; }

		[XmlElement("SystemButtonForegroundColor")]
		public string SystemButtonForegroundColor { get; set; }

		[XmlElement("SystemButtonMouseOverBackgroundColor")]
		public string SystemButtonMouseOverBackgroundColor { get; set; }

		[XmlElement("SystemButtonMouseClickBackgroundColor")]
		public string SystemButtonMouseClickBackgroundColor { get; set; }

		/// <summary>
		/// This is an int, so XmlSerializer parses the element text as a number. Text that is not
		/// an integer makes Deserialize throw an InvalidOperationException for the whole skin, not
		/// just this value. A missing element leaves the default 0.
		/// </summary>
		[XmlElement("MinimumWindowWidth")]
		public int MinimumWindowWidth { get; set; }

		/// <summary>
		/// This follows the same int rules as MinimumWindowWidth: a missing element gives 0, and
		/// non-numeric text fails the whole deserialization.
		/// </summary>
		[XmlElement("LogoMarginLeft")]
		public int LogoMarginLeft { get; set; }

		[XmlElement("DividerColor")]
		public string DividerColor { get; set; }

		[XmlElement("ErrorMessageBackgroundColor")]
		public string ErrorMessageBackgroundColor { get; set; }

		[XmlElement("ErrorMessageForegroundColor")]
		public string ErrorMessageForegroundColor { get; set; }

		[XmlElement("WarningMessageBackgroundColor")]
		public string WarningMessageBackgroundColor { get; set; }

		[XmlElement("WarningMessageForegroundColor")]
		public string WarningMessageForegroundColor { get; set; }

		[XmlElement("InfoMessageBackgroundColor")]
		public string InfoMessageBackgroundColor { get; set; }

		[XmlElement("InfoMessageForegroundColor")]
		public string InfoMessageForegroundColor { get; set; }

		[XmlElement("ExecutionMessageBackgroundColor")]
		public string ExecutionMessageBackgroundColor { get; set; }

		[XmlElement("ExecutionMessageForegroundColor")]
		public string ExecutionMessageForegroundColor { get; set; }

		/// <summary>
		/// These plain button colors are separate from the ButtonActive/ButtonInactive pairs above
		/// and the OutlineButton set below. Each style reads its own entries.
		/// </summary>
		[XmlElement("ButtonBackgroundColor")]
		public string ButtonBackgroundColor { get; set; }

		[XmlElement("ButtonForegroundColor")]
		public string ButtonForegroundColor { get; set; }

		[XmlElement("ButtonMouseoverBackgroundColor")]
		public string ButtonMouseoverBackgroundColor { get; set; }

		/// <summary>
		/// The OutlineButton entries give one foreground/background pair for each state: normal,
		/// mouse-over, disabled and pressed. The border color applies across those states.
		/// </summary>
		[XmlElement("OutlineButtonForegroundColor")]
		public string OutlineButtonForegroundColor { get; set; }

		[XmlElement("OutlineButtonBorderColor")]
		public string OutlineButtonBorderColor { get; set; }

		[XmlElement("OutlineButtonMouseoverBackgroundColor")]
		public string OutlineButtonMouseoverBackgroundColor { get; set; }

		[XmlElement("OutlineButtonMouseoverForegroundColor")]
		public string OutlineButtonMouseoverForegroundColor { get; set; }

		[XmlElement("OutlineButtonDisabledBackgroundColor")]
		public string OutlineButtonDisabledBackgroundColor { get; set; }

		[XmlElement("OutlineButtonDisabledForegroundColor")]
		public string OutlineButtonDisabledForegroundColor { get; set; }

		[XmlElement("OutlineButtonPressedBackgroundColor")]
		public string OutlineButtonPressedBackgroundColor { get; set; }

		[XmlElement("OutlineButtonPressedForegroundColor")]
		public string OutlineButtonPressedForegroundColor { get; set; }

		[XmlElement("LabelColor")]
		public string LabelColor { get; set; }

		/// <summary>
		/// ButtonCornerRadius is a string, unlike the two int sizes above. Any text is passed
		/// through unparsed, and a bad value is not caught during deserialization.
		/// </summary>
		[XmlElement("ButtonCornerRadius")]
		public string ButtonCornerRadius { get; set; }

	}

	/// <summary>
	/// DialogSkin is filled from the Dialog element. Element names such as BackgroundColor and
	/// HeaderBackgroundColor also occur in ListSkin, but XmlSerializer resolves them within their
	/// parent element, so the two never clash.
	/// </summary>
	public class DialogSkin
	{
		[XmlElement("BackgroundColor")]
		public string BackgroundColor { get; set; }

		[XmlElement("TitleColor")]
		public string TitleColor { get; set; }

		[XmlElement("HeaderColor")]
		public string HeaderColor { get; set; }

		[XmlElement("TextColor")]
		public string TextColor { get; set; }

		[XmlElement("HeaderBackgroundColor")]
		public string HeaderBackgroundColor { get; set; }

		[XmlElement("HeaderDividerColor")]
		public string HeaderDividerColor { get; set; }
	}

	/// <summary>
	/// ListSkin is filled from the List element. As with the other sections, any color element
	/// missing inside List leaves that property null, not empty.
	/// </summary>
	public class ListSkin
	{
		[XmlElement("BackgroundColor")]
		public string BackgroundColor { get; set; }

		[XmlElement("ForegroundColor")]
		public string ForegroundColor { get; set; }

		[XmlElement("RowBackgroundColor")]
		public string RowBackgroundColor { get; set; }

		/// <summary>
		/// AlternatingRowBackgroundColor is the second row color paired with RowBackgroundColor.
		/// Leaving it out of the file makes it null, not a copy of RowBackgroundColor.
		/// </summary>
		[XmlElement("AlternatingRowBackgroundColor")]
		public string AlternatingRowBackgroundColor { get; set; }

		[XmlElement("SelectedColor")]
		public string SelectedColor { get; set; }

		[XmlElement("HeaderSeparatorColor")]
		public string HeaderSeparatorColor { get; set; }

		[XmlElement("HeaderBackgroundColor")]
		public string HeaderBackgroundColor { get; set; }

		[XmlElement("HeaderTextColor")]
		public string HeaderTextColor { get; set; }

		/// <summary>
		/// The three sort-arrow colors cover the plain, active and active-with-mouse-over states of
		/// a list header arrow.
		/// </summary>
		[XmlElement("SortArrowColor")]
		public string SortArrowColor { get; set; }

		[XmlElement("SortArrowActiveColor")]
		public string SortArrowActiveColor { get; set; }

		[XmlElement("SortArrowActiveMouseoverColor")]
		public string SortArrowActiveMouseoverColor { get; set; }

		[XmlElement("DetailsBackgroundColor")]
		public string DetailsBackgroundColor { get; set; }

		[XmlElement("MouseOverBorderColor")]
		public string MouseOverBorderColor { get; set; }
	}


	/// <summary>
	/// ChatSkin is filled from the Chat element. Active and inactive colors come in pairs for both
	/// the chat area and the compose area, while ChatComposeForegroundColor is one shared value.
	/// </summary>
	public class ChatSkin
	{
		[XmlElement("ChatActiveForegroundColor")]
		public string ChatActiveForegroundColor { get; set; }

		[XmlElement("ChatActiveBackgroundColor")]
		public string ChatActiveBackgroundColor { get; set; }

		[XmlElement("ChatInactiveBackgroundColor")]
		public string ChatInactiveBackgroundColor { get; set; }

		[XmlElement("ChatActiveComposeBackgroundColor")]
		public string ChatActiveComposeBackgroundColor { get; set; }

		[XmlElement("ChatInactiveComposeBackgroundColor")]
		public string ChatInactiveComposeBackgroundColor { get; set; }

		[XmlElement("ChatComposeForegroundColor")]
		public string ChatComposeForegroundColor { get; set; }

		[XmlElement("ExplorerBackgroundColor")]
		public string ExplorerBackgroundColor { get; set; }

		/// <summary>
		/// Sent, Delivered, Read and Error are four separate entries, one color for each message
		/// status. Each must be set in the file, or it stays null.
		/// </summary>
		[XmlElement("MessageSentColor")]
		public string MessageSentColor { get; set; }

		[XmlElement("MessageDeliveredColor")]
		public string MessageDeliveredColor { get; set; }

		[XmlElement("MessageReadColor")]
		public string MessageReadColor { get; set; }

		[XmlElement("MessageErrorColor")]
		public string MessageErrorColor { get; set; }

		/// <summary>
		/// MessageBackgroundColor and MessageForegroundColor are separate from the four status
		/// colors above.
		/// </summary>
		[XmlElement("MessageBackgroundColor")]
		public string MessageBackgroundColor { get; set; }

		[XmlElement("MessageForegroundColor")]
		public string MessageForegroundColor { get; set; }
	}
}
