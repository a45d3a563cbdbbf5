namespace QUAROZO.Domain.Services.Rest
{

	using System = global::System;
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum PushTokenTypeModel
	{
		[System.Runtime.Serialization.EnumMember(Value = "Android")]
		Android = 0,

		[System.Runtime.Serialization.EnumMember(Value = "iOSApp")]
		IOSApp = 1,

		[System.Runtime.Serialization.EnumMember(Value = "iOSVoIP")]
		IOSVoIP = 2,

		[System.Runtime.Serialization.EnumMember(Value = "iOSWatch")]
		IOSWatch = 3,

		[System.Runtime.Serialization.EnumMember(Value = "iOSFileProvider")]
		IOSFileProvider = 4,

		[System.Runtime.Serialization.EnumMember(Value = "iOSComplication")]
		IOSComplication = 5,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum QueueStrategyRepresentation
	{
		[System.Runtime.Serialization.EnumMember(Value = "UNKNOWN")]
		UNKNOWN = 0,

		[System.Runtime.Serialization.EnumMember(Value = "FEWESTCALLS")]
		FEWESTCALLS = 1,

		[System.Runtime.Serialization.EnumMember(Value = "LEASTRECENT")]
		LEASTRECENT = 2,

		[System.Runtime.Serialization.EnumMember(Value = "RANDOM")]
		RANDOM = 3,

		[System.Runtime.Serialization.EnumMember(Value = "RINGALL")]
		RINGALL = 4,

		[System.Runtime.Serialization.EnumMember(Value = "RRMEMORY")]
		RRMEMORY = 5,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum QuickDiallingOrigin
	{
		[System.Runtime.Serialization.EnumMember(Value = "TelephoneSip")]
		TelephoneSip = 0,

		[System.Runtime.Serialization.EnumMember(Value = "TelephoneSection")]
		TelephoneSection = 1,

		[System.Runtime.Serialization.EnumMember(Value = "TelephoneCustomer")]
		TelephoneCustomer = 2,

		[System.Runtime.Serialization.EnumMember(Value = "MobileSip")]
		MobileSip = 3,

		[System.Runtime.Serialization.EnumMember(Value = "MobileSection")]
		MobileSection = 4,

		[System.Runtime.Serialization.EnumMember(Value = "MobileCustomer")]
		MobileCustomer = 5,

		[System.Runtime.Serialization.EnumMember(Value = "MobileGlobal")]
		MobileGlobal = 6,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum QuickLoginCodeStateRepresentation
	{
		[System.Runtime.Serialization.EnumMember(Value = "CODE_UNKNOWN")]
		CODE_UNKNOWN = 0,

		[System.Runtime.Serialization.EnumMember(Value = "VALID")]
		VALID = 1,

		[System.Runtime.Serialization.EnumMember(Value = "TIME_EXPIRED")]
		TIME_EXPIRED = 2,

		[System.Runtime.Serialization.EnumMember(Value = "USAGE_COUNTER_EXCEEDED")]
		USAGE_COUNTER_EXCEEDED = 3,

		[System.Runtime.Serialization.EnumMember(Value = "INVALIDATED")]
		INVALIDATED = 4,

		[System.Runtime.Serialization.EnumMember(Value = "FAILED")]
		FAILED = 5,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum SipDevice
	{
		[System.Runtime.Serialization.EnumMember(Value = "PhoneA")]
		PhoneA = 0,

		[System.Runtime.Serialization.EnumMember(Value = "PhoneB")]
		PhoneB = 1,

		[System.Runtime.Serialization.EnumMember(Value = "PhoneC")]
		PhoneC = 2,

		[System.Runtime.Serialization.EnumMember(Value = "PhoneD")]
		PhoneD = 3,

		[System.Runtime.Serialization.EnumMember(Value = "Main")]
		Main = 4,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum SipDeviceModel
	{
		[System.Runtime.Serialization.EnumMember(Value = "PhoneA")]
		PhoneA = 0,

		[System.Runtime.Serialization.EnumMember(Value = "PhoneB")]
		PhoneB = 1,

		[System.Runtime.Serialization.EnumMember(Value = "PhoneC")]
		PhoneC = 2,

		[System.Runtime.Serialization.EnumMember(Value = "PhoneD")]
		PhoneD = 3,

		[System.Runtime.Serialization.EnumMember(Value = "Main")]
		Main = 4,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum SipDeviceRegistrationStatusRepresentation
	{
		[System.Runtime.Serialization.EnumMember(Value = "NOT_REGISTERED")]
		NOT_REGISTERED = 0,

		[System.Runtime.Serialization.EnumMember(Value = "REGISTERED_SOFT_PHONE")]
		REGISTERED_SOFT_PHONE = 1,

		[System.Runtime.Serialization.EnumMember(Value = "REGISTERED_PHONE")]
		REGISTERED_PHONE = 2,

		[System.Runtime.Serialization.EnumMember(Value = "NOT_REGISTERED_PHONE")]
		NOT_REGISTERED_PHONE = 3,

		[System.Runtime.Serialization.EnumMember(Value = "REGISTERED_CLIENT")]
		REGISTERED_CLIENT = 4,

		[System.Runtime.Serialization.EnumMember(Value = "NOT_REGISTERED_CLIENT")]
		NOT_REGISTERED_CLIENT = 5,

		[System.Runtime.Serialization.EnumMember(Value = "TEAMS")]
		TEAMS = 6,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum SipDeviceStatusRepresentation
	{
		[System.Runtime.Serialization.EnumMember(Value = "OK")]
		OK = 0,

		[System.Runtime.Serialization.EnumMember(Value = "EXPIRED")]
		EXPIRED = 1,

		[System.Runtime.Serialization.EnumMember(Value = "OFFLINE")]
		OFFLINE = 2,

		[System.Runtime.Serialization.EnumMember(Value = "UNKNOWN")]
		UNKNOWN = 3,

		[System.Runtime.Serialization.EnumMember(Value = "CONNECTED_TO_PHONE")]
		CONNECTED_TO_PHONE = 4,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum SipDeviceTypeRepresentation
	{
		[System.Runtime.Serialization.EnumMember(Value = "main")]
		Main = 0,

		[System.Runtime.Serialization.EnumMember(Value = "phone_a")]
		Phone_a = 1,

		[System.Runtime.Serialization.EnumMember(Value = "phone_b")]
		Phone_b = 2,

		[System.Runtime.Serialization.EnumMember(Value = "phone_c")]
		Phone_c = 3,

		[System.Runtime.Serialization.EnumMember(Value = "phone_d")]
		Phone_d = 4,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum TemplateType
	{
		[System.Runtime.Serialization.EnumMember(Value = "DEFAULT_INTERNAL")]
		DEFAULT_INTERNAL = 0,

		[System.Runtime.Serialization.EnumMember(Value = "DEFAULT_EXTERNAL")]
		DEFAULT_EXTERNAL = 1,

		[System.Runtime.Serialization.EnumMember(Value = "FREE_CONFIG")]
		FREE_CONFIG = 2,

		[System.Runtime.Serialization.EnumMember(Value = "GROUP_CALL_INTERNAL")]
		GROUP_CALL_INTERNAL = 3,

		[System.Runtime.Serialization.EnumMember(Value = "GROUP_CALL_EXTERNAL")]
		GROUP_CALL_EXTERNAL = 4,

		[System.Runtime.Serialization.EnumMember(Value = "FAX_INTERNAL")]
		FAX_INTERNAL = 5,

		[System.Runtime.Serialization.EnumMember(Value = "FAX_EXTERNAL")]
		FAX_EXTERNAL = 6,

		[System.Runtime.Serialization.EnumMember(Value = "REDIRECT_INTERNAL")]
		REDIRECT_INTERNAL = 7,

		[System.Runtime.Serialization.EnumMember(Value = "REDIRECT_EXTERNAL")]
		REDIRECT_EXTERNAL = 8,

		[System.Runtime.Serialization.EnumMember(Value = "QUEUE_INTERNAL")]
		QUEUE_INTERNAL = 9,

		[System.Runtime.Serialization.EnumMember(Value = "QUEUE_EXTERNAL")]
		QUEUE_EXTERNAL = 10,

		[System.Runtime.Serialization.EnumMember(Value = "CONFERENCE_ROOM_INTERNAL")]
		CONFERENCE_ROOM_INTERNAL = 11,

		[System.Runtime.Serialization.EnumMember(Value = "CONFERENCE_ROOM_EXTERNAL")]
		CONFERENCE_ROOM_EXTERNAL = 12,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum TemplateTypeRepresentation
	{
		[System.Runtime.Serialization.EnumMember(Value = "DEFAULT_INTERNAL")]
		DEFAULT_INTERNAL = 0,

		[System.Runtime.Serialization.EnumMember(Value = "DEFAULT_EXTERNAL")]
		DEFAULT_EXTERNAL = 1,

		[System.Runtime.Serialization.EnumMember(Value = "FREE_CONFIG")]
		FREE_CONFIG = 2,

		[System.Runtime.Serialization.EnumMember(Value = "GROUP_CALL_INTERNAL")]
		GROUP_CALL_INTERNAL = 3,

		[System.Runtime.Serialization.EnumMember(Value = "GROUP_CALL_EXTERNAL")]
		GROUP_CALL_EXTERNAL = 4,

		[System.Runtime.Serialization.EnumMember(Value = "FAX_INTERNAL")]
		FAX_INTERNAL = 5,

		[System.Runtime.Serialization.EnumMember(Value = "FAX_EXTERNAL")]
		FAX_EXTERNAL = 6,

		[System.Runtime.Serialization.EnumMember(Value = "REDIRECT_INTERNAL")]
		REDIRECT_INTERNAL = 7,

		[System.Runtime.Serialization.EnumMember(Value = "REDIRECT_EXTERNAL")]
		REDIRECT_EXTERNAL = 8,

		[System.Runtime.Serialization.EnumMember(Value = "QUEUE_INTERNAL")]
		QUEUE_INTERNAL = 9,

		[System.Runtime.Serialization.EnumMember(Value = "QUEUE_EXTERNAL")]
		QUEUE_EXTERNAL = 10,

		[System.Runtime.Serialization.EnumMember(Value = "CONFERENCE_ROOM_INTERNAL")]
		CONFERENCE_ROOM_INTERNAL = 11,

		[System.Runtime.Serialization.EnumMember(Value = "CONFERENCE_ROOM_EXTERNAL")]
		CONFERENCE_ROOM_EXTERNAL = 12,

	}

	/// <summary>Type of the subscriber</summary>
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum Type
	{
		[System.Runtime.Serialization.EnumMember(Value = "main")]
		Main = 0,

		[System.Runtime.Serialization.EnumMember(Value = "phone_a")]
		Phone_a = 1,

		[System.Runtime.Serialization.EnumMember(Value = "phone_b")]
		Phone_b = 2,

		[System.Runtime.Serialization.EnumMember(Value = "phone_c")]
		Phone_c = 3,

		[System.Runtime.Serialization.EnumMember(Value = "phone_d")]
		Phone_d = 4,

	}

	/// <summary>Type of the device</summary>
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum Type2
	{
		[System.Runtime.Serialization.EnumMember(Value = "main")]
		Main = 0,

		[System.Runtime.Serialization.EnumMember(Value = "phone_a")]
		Phone_a = 1,

		[System.Runtime.Serialization.EnumMember(Value = "phone_b")]
		Phone_b = 2,

		[System.Runtime.Serialization.EnumMember(Value = "phone_c")]
		Phone_c = 3,

		[System.Runtime.Serialization.EnumMember(Value = "phone_d")]
		Phone_d = 4,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum UserRoleTypeRepresentation
	{
		[System.Runtime.Serialization.EnumMember(Value = "ADMIN")]
		ADMIN = 0,

		[System.Runtime.Serialization.EnumMember(Value = "RESELLER")]
		RESELLER = 1,

		[System.Runtime.Serialization.EnumMember(Value = "CUSTOMER_ADMIN")]
		CUSTOMER_ADMIN = 2,

		[System.Runtime.Serialization.EnumMember(Value = "SECTION_ADMIN")]
		SECTION_ADMIN = 3,

		[System.Runtime.Serialization.EnumMember(Value = "PARTICIPANT")]
		PARTICIPANT = 4,

	}

    /// <summary>
    /// Error Code für Webservice-Funktionen
    /// </summary>
    public enum WebserviceCallErrorCode
    {
        /// <summary>
        /// Aufruf erfolgreich
        /// </summary>
        Ok = 0,

        /// <summary>
        /// Authentifizierung fehlgeschlagen
        /// </summary>
        Failed = 1,

        /// <summary>
        /// Authentifizierung läuft noch
        /// </summary>
        Pending = 2,

        /// <summary>
        /// Benutzerzertifikat ungültig
        /// </summary>
        InvalidCertificate = 3,

        /// <summary>
        /// Webserviceaufruf nicht möglich
        /// </summary>
        InvalidServer = 4,

        /// <summary>
        /// Anmeldedaten sind ungültig
        /// </summary>
        InvalidGrant = 5

    }


	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum AgentStatus
	{
		[System.Runtime.Serialization.EnumMember(Value = "OFFLINE")]
		OFFLINE = 0,

		[System.Runtime.Serialization.EnumMember(Value = "ACTIVE")]
		ACTIVE = 1,

		[System.Runtime.Serialization.EnumMember(Value = "PAUSED")]
		PAUSED = 2,

		[System.Runtime.Serialization.EnumMember(Value = "INREWORK")]
		INREWORK = 3,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum CallerHistoryInfoCallbackStatusRepresentation
	{
		[System.Runtime.Serialization.EnumMember(Value = "NO_CALLBACK_REQUESTED")]
		NO_CALLBACK_REQUESTED = 0,

		[System.Runtime.Serialization.EnumMember(Value = "CALLBACK_REQUESTED")]
		CALLBACK_REQUESTED = 1,

		[System.Runtime.Serialization.EnumMember(Value = "CALLBACK_IN_PROGRESS")]
		CALLBACK_IN_PROGRESS = 2,

		[System.Runtime.Serialization.EnumMember(Value = "CALLBACK_COMPLETED")]
		CALLBACK_COMPLETED = 3,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum CallerHistorySearchFilterAttributeRepresentation
	{
		[System.Runtime.Serialization.EnumMember(Value = "PARTICIPANT_NAME")]
		PARTICIPANT_NAME = 0,

		[System.Runtime.Serialization.EnumMember(Value = "NAME")]
		NAME = 1,

		[System.Runtime.Serialization.EnumMember(Value = "NUMBER")]
		NUMBER = 2,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum DialplanRedirectSettingActionModel
	{
		[System.Runtime.Serialization.EnumMember(Value = "NONE")]
		NONE = 0,

		[System.Runtime.Serialization.EnumMember(Value = "REDIRECT")]
		REDIRECT = 1,

		[System.Runtime.Serialization.EnumMember(Value = "VOICEMAIL")]
		VOICEMAIL = 2,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum DialplanRedirectSettingModeModel
	{
		[System.Runtime.Serialization.EnumMember(Value = "SECONDS")]
		SECONDS = 0,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum DialplanRedirectSettingTypeModel
	{
		[System.Runtime.Serialization.EnumMember(Value = "INTERNAL")]
		INTERNAL = 0,

		[System.Runtime.Serialization.EnumMember(Value = "EXTERNAL")]
		EXTERNAL = 1,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum ModelProvisionLevel
	{
		[System.Runtime.Serialization.EnumMember(Value = "Global")]
		Global = 0,

		[System.Runtime.Serialization.EnumMember(Value = "Customer")]
		Customer = 1,

		[System.Runtime.Serialization.EnumMember(Value = "Section")]
		Section = 2,

		[System.Runtime.Serialization.EnumMember(Value = "Sip")]
		Sip = 3,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum ParticipantNumberType
	{
		[System.Runtime.Serialization.EnumMember(Value = "INTERNAL")]
		INTERNAL = 0,

		[System.Runtime.Serialization.EnumMember(Value = "EXTERNAL")]
		EXTERNAL = 1,

		[System.Runtime.Serialization.EnumMember(Value = "DISPLAY")]
		DISPLAY = 2,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum ProvisionSettingModelSettingType
	{
		[System.Runtime.Serialization.EnumMember(Value = "Setting")]
		Setting = 0,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum ProvisionSettingModelValueType
	{
		[System.Runtime.Serialization.EnumMember(Value = "String")]
		String = 0,

		[System.Runtime.Serialization.EnumMember(Value = "Integer")]
		Integer = 1,

		[System.Runtime.Serialization.EnumMember(Value = "Boolean")]
		Boolean = 2,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum QueueCallStatusRepresentation
	{
		[System.Runtime.Serialization.EnumMember(Value = "IN_CONVERSATION")]
		IN_CONVERSATION = 0,

		[System.Runtime.Serialization.EnumMember(Value = "COMPLETED")]
		COMPLETED = 1,

		[System.Runtime.Serialization.EnumMember(Value = "WAITING")]
		WAITING = 2,

		[System.Runtime.Serialization.EnumMember(Value = "MISSED")]
		MISSED = 3,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public enum SearchTextAttributeRepresentation
	{
		[System.Runtime.Serialization.EnumMember(Value = "AGENT_FIRST_NAME")]
		AGENT_FIRST_NAME = 0,

		[System.Runtime.Serialization.EnumMember(Value = "AGENT_LAST_NAME")]
		AGENT_LAST_NAME = 1,

		[System.Runtime.Serialization.EnumMember(Value = "CALLER_NAME")]
		CALLER_NAME = 2,

		[System.Runtime.Serialization.EnumMember(Value = "CALLER_NUMBER")]
		CALLER_NUMBER = 3,

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class AgentInfo
	{
		[Newtonsoft.Json.JsonProperty("agent")]
		public bool Agent { get; set; }

		private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

		[Newtonsoft.Json.JsonExtensionData]
		public System.Collections.Generic.IDictionary<string, object> AdditionalProperties
		{
			get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); }
			set { _additionalProperties = value; }
		}
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class AuthenticationInfoResponse
	{
		[Newtonsoft.Json.JsonProperty("customerId")]
		public int? CustomerId { get; set; }

		[Newtonsoft.Json.JsonProperty("displayName")]
		public string DisplayName { get; set; }

		[Newtonsoft.Json.JsonProperty("imServer")]
		public string ImServer { get; set; }

		[Newtonsoft.Json.JsonProperty("imUserName")]
		public string ImUserName { get; set; }

		[Newtonsoft.Json.JsonProperty("imPassword")]
		public string ImPassword { get; set; }

		[Newtonsoft.Json.JsonProperty("sipServer")]
		public string SipServer { get; set; }

		[Newtonsoft.Json.JsonProperty("sipUserName")]
		public string SipUserName { get; set; }

		[Newtonsoft.Json.JsonProperty("sipPassword")]
		public string SipPassword { get; set; }

		[Newtonsoft.Json.JsonProperty("wsUrl")]
		public string WsUrl { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class CallerHistoryInfoRepresentation
	{
		[Newtonsoft.Json.JsonProperty("id")]
		public int? Id { get; set; }

		[Newtonsoft.Json.JsonProperty("version")]
		public int? Version { get; set; }

		[Newtonsoft.Json.JsonProperty("queueCallLogId")]
		public int? QueueCallLogId { get; set; }

		[Newtonsoft.Json.JsonProperty("callHistoryId")]
		public long? CallHistoryId { get; set; }

		[Newtonsoft.Json.JsonProperty("outgoingCallHistoryId")]
		public long? OutgoingCallHistoryId { get; set; }

		[Newtonsoft.Json.JsonProperty("callbackStatus")]
		public CallerHistoryInfoCallbackStatusRepresentation CallbackStatus { get; set; }

		[Newtonsoft.Json.JsonProperty("comment")]
		public string Comment { get; set; }

		[Newtonsoft.Json.JsonProperty("createdTimestamp")]
		public string CreatedTimestamp { get; set; }

		[Newtonsoft.Json.JsonProperty("lastModifiedCallbackStatusTimestamp")]
		public string LastModifiedCallbackStatusTimestamp { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class CallerHistoryListEntryRepresentation
	{
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class CallHistoryResponse
	{
		[Newtonsoft.Json.JsonProperty("callerHistoryID")]
		public int CallerHistoryID { get; set; }

		[Newtonsoft.Json.JsonProperty("date")]
		public string Date { get; set; }

		[Newtonsoft.Json.JsonProperty("duration")]
		public int Duration { get; set; }

		[Newtonsoft.Json.JsonProperty("enumCall")]
		public bool EnumCall { get; set; }

		[Newtonsoft.Json.JsonProperty("privateCall")]
		public bool PrivateCall { get; set; }

		[Newtonsoft.Json.JsonProperty("jabberID")]
		public string JabberID { get; set; }

		[Newtonsoft.Json.JsonProperty("jabberName")]
		public string JabberName { get; set; }

		[Newtonsoft.Json.JsonProperty("name")]
		public string Name { get; set; }

		[Newtonsoft.Json.JsonProperty("number")]
		public string Number { get; set; }

		[Newtonsoft.Json.JsonProperty("read")]
		public bool Read { get; set; }

		[Newtonsoft.Json.JsonProperty("status")]
		public CallHistoryStatusModel Status { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class CallHistoryUpdateRequest
	{
		[Newtonsoft.Json.JsonProperty("read")]
		public bool Read { get; set; }

		[Newtonsoft.Json.JsonProperty("invisible")]
		public bool Invisible { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class CallInfo
	{
		[Newtonsoft.Json.JsonProperty("callDirection")]
		public int? CallDirection { get; set; }

		[Newtonsoft.Json.JsonProperty("lineStatus")]
		public int? LineStatus { get; set; }

		[Newtonsoft.Json.JsonProperty("callerA")]
		public CallParticipant CallerA { get; set; }

		[Newtonsoft.Json.JsonProperty("callerB")]
		public CallParticipant CallerB { get; set; }

		[Newtonsoft.Json.JsonProperty("callTimeSeconds")]
		public int? CallTimeSeconds { get; set; }

		[Newtonsoft.Json.JsonProperty("forbidden")]
		public bool Forbidden { get; set; }

		[Newtonsoft.Json.JsonProperty("sipUserName")]
		public string SipUserName { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class CallInfoResponse
	{
		[Newtonsoft.Json.JsonProperty("callInfos")]
		public System.Collections.Generic.ICollection<CallInfo> CallInfos { get; set; } = new System.Collections.ObjectModel.Collection<CallInfo>();
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class CallParticipant
	{
		[Newtonsoft.Json.JsonProperty("name")]
		public string Name { get; set; }

		[Newtonsoft.Json.JsonProperty("number")]
		public string Number { get; set; }

		[Newtonsoft.Json.JsonProperty("channel")]
		public string Channel { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class ClientStatusRepresentation
	{
		[Newtonsoft.Json.JsonProperty("clientLocked")]
		public bool ClientLocked { get; set; }

		[Newtonsoft.Json.JsonProperty("updateSuggested")]
		public bool UpdateSuggested { get; set; }

		[Newtonsoft.Json.JsonProperty("userMessage")]
		public string UserMessage { get; set; }

		private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

		[Newtonsoft.Json.JsonExtensionData]
		public System.Collections.Generic.IDictionary<string, object> AdditionalProperties
		{
			get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); }
			set { _additionalProperties = value; }
		}
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class ClientUpdateInfoResponse
	{
		[Newtonsoft.Json.JsonProperty("clientVersion")]
		public string ClientVersion { get; set; }

		[Newtonsoft.Json.JsonProperty("downloadPath")]
		public string DownloadPath { get; set; }

		[Newtonsoft.Json.JsonProperty("preRelease")]
		public bool PreRelease { get; set; }

		[Newtonsoft.Json.JsonProperty("releaseNotesFormat")]
		public string ReleaseNotesFormat { get; set; }

		[Newtonsoft.Json.JsonProperty("releaseNotes")]
		public string ReleaseNotes { get; set; }

		[Newtonsoft.Json.JsonProperty("releaseNotesUrl")]
		public string ReleaseNotesUrl { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class DialplanRedirectSettingRequest
	{
		[Newtonsoft.Json.JsonProperty("type")]
		public DialplanRedirectSettingTypeModel? Type { get; set; }

		[Newtonsoft.Json.JsonProperty("action")]
		public DialplanRedirectSettingActionModel? Action { get; set; }

		[Newtonsoft.Json.JsonProperty("actionBusy")]
		public DialplanRedirectSettingActionModel? ActionBusy { get; set; }

		[Newtonsoft.Json.JsonProperty("mobileNumber")]
		public string MobileNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("mobileStatus")]
		public bool? MobileStatus { get; set; }

		[Newtonsoft.Json.JsonProperty("redirectSip")]
		public string RedirectSip { get; set; }

		[Newtonsoft.Json.JsonProperty("redirectSipBusy")]
		public string RedirectSipBusy { get; set; }

		[Newtonsoft.Json.JsonProperty("unaccessibleSeconds")]
		public int? UnaccessibleSeconds { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class DialplanRedirectSettingResponse
	{
		[Newtonsoft.Json.JsonProperty("type")]
		public DialplanRedirectSettingTypeModel? Type { get; set; }

		[Newtonsoft.Json.JsonProperty("action")]
		public DialplanRedirectSettingActionModel? Action { get; set; }

		[Newtonsoft.Json.JsonProperty("actionBusy")]
		public DialplanRedirectSettingActionModel? ActionBusy { get; set; }

		[Newtonsoft.Json.JsonProperty("mobileNumber")]
		public string MobileNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("mobileStatus")]
		public bool? MobileStatus { get; set; }

		[Newtonsoft.Json.JsonProperty("redirectSip")]
		public string RedirectSip { get; set; }

		[Newtonsoft.Json.JsonProperty("redirectSipBusy")]
		public string RedirectSipBusy { get; set; }

		[Newtonsoft.Json.JsonProperty("unaccessibleSeconds")]
		public int? UnaccessibleSeconds { get; set; }

		[Newtonsoft.Json.JsonProperty("mode")]
		public DialplanRedirectSettingModeModel? Mode { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class DialplanRedirectSettingsRequest
	{
		[Newtonsoft.Json.JsonProperty("settings")]
		public System.Collections.Generic.ICollection<DialplanRedirectSettingRequest> Settings { get; set; } = new System.Collections.ObjectModel.Collection<DialplanRedirectSettingRequest>();
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class PageResponseCallerHistoryListEntryRepresentation
	{
		[Newtonsoft.Json.JsonProperty("content")]
		public System.Collections.Generic.ICollection<CallerHistoryListEntryRepresentation> Content { get; set; } = new System.Collections.ObjectModel.Collection<CallerHistoryListEntryRepresentation>();
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class PageResponseQueueCallHistoryListEntryRepresentation
	{
		[Newtonsoft.Json.JsonProperty("content")]
		public System.Collections.Generic.ICollection<QueueCallHistoryListEntryRepresentation> Content { get; set; } = new System.Collections.ObjectModel.Collection<QueueCallHistoryListEntryRepresentation>();
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class ParticipantInfoResponse
	{
		[Newtonsoft.Json.JsonProperty("customerId")]
		public int? CustomerId { get; set; }

		[Newtonsoft.Json.JsonProperty("sectionId")]
		public int? SectionId { get; set; }

		[Newtonsoft.Json.JsonProperty("mainSipId")]
		public int? MainSipId { get; set; }

		[Newtonsoft.Json.JsonProperty("useraccountId")]
		public int UseraccountId { get; set; }

		[Newtonsoft.Json.JsonProperty("displayName")]
		public string DisplayName { get; set; }

		[Newtonsoft.Json.JsonProperty("imUsername")]
		public string ImUsername { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class ParticipantNumber
	{
		[Newtonsoft.Json.JsonProperty("number")]
		public string Number { get; set; }

		[Newtonsoft.Json.JsonProperty("type")]
		public ParticipantNumberType Type { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class ParticipantResponse
	{
		[Newtonsoft.Json.JsonProperty("id")]
		public long Id { get; set; }

		[Newtonsoft.Json.JsonProperty("firstName")]
		public string FirstName { get; set; }

		[Newtonsoft.Json.JsonProperty("lastName")]
		public string LastName { get; set; }

		[Newtonsoft.Json.JsonProperty("email")]
		public string Email { get; set; }

		[Newtonsoft.Json.JsonProperty("imAddress")]
		public string ImAddress { get; set; }

		[Newtonsoft.Json.JsonProperty("numbers")]
		public System.Collections.Generic.ICollection<ParticipantNumber> Numbers { get; set; } = new System.Collections.ObjectModel.Collection<ParticipantNumber>();
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class PhoneBookGlobalPhoneNumber
	{
		[Newtonsoft.Json.JsonProperty("number")]
		public string Number { get; set; }

		[Newtonsoft.Json.JsonProperty("defaultNumber")]
		public bool DefaultNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("type")]
		public PhoneBookNumberTypeModel Type { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class PhoneBookGlobalResponse
	{
		[Newtonsoft.Json.JsonProperty("id")]
		public int Id { get; set; }

		[Newtonsoft.Json.JsonProperty("displayAs")]
		public string DisplayAs { get; set; }

		[Newtonsoft.Json.JsonProperty("firstName")]
		public string FirstName { get; set; }

		[Newtonsoft.Json.JsonProperty("lastName")]
		public string LastName { get; set; }

		[Newtonsoft.Json.JsonProperty("company")]
		public string Company { get; set; }

		[Newtonsoft.Json.JsonProperty("address1")]
		public string Address1 { get; set; }

		[Newtonsoft.Json.JsonProperty("address2")]
		public string Address2 { get; set; }

		[Newtonsoft.Json.JsonProperty("postalCode")]
		public string PostalCode { get; set; }

		[Newtonsoft.Json.JsonProperty("city")]
		public string City { get; set; }

		[Newtonsoft.Json.JsonProperty("email")]
		public string Email { get; set; }

		[Newtonsoft.Json.JsonProperty("imContact")]
		public string ImContact { get; set; }

		[Newtonsoft.Json.JsonProperty("notes")]
		public string Notes { get; set; }

		[Newtonsoft.Json.JsonProperty("phoneNumbers")]
		public System.Collections.Generic.ICollection<PhoneBookGlobalPhoneNumber> PhoneNumbers { get; set; } = new System.Collections.ObjectModel.Collection<PhoneBookGlobalPhoneNumber>();
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class PhoneBookPrivatePhoneNumber
	{
		[Newtonsoft.Json.JsonProperty("number")]
		public string Number { get; set; }

		[Newtonsoft.Json.JsonProperty("defaultNumber")]
		public bool DefaultNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("type")]
		public PhoneBookNumberTypeModel Type { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class PhoneBookPrivateRequest
	{
		[Newtonsoft.Json.JsonProperty("displayAs")]
		public string DisplayAs { get; set; }

		[Newtonsoft.Json.JsonProperty("firstName")]
		public string FirstName { get; set; }

		[Newtonsoft.Json.JsonProperty("lastName")]
		public string LastName { get; set; }

		[Newtonsoft.Json.JsonProperty("company")]
		public string Company { get; set; }

		[Newtonsoft.Json.JsonProperty("address1")]
		public string Address1 { get; set; }

		[Newtonsoft.Json.JsonProperty("address2")]
		public string Address2 { get; set; }

		[Newtonsoft.Json.JsonProperty("postalCode")]
		public string PostalCode { get; set; }

		[Newtonsoft.Json.JsonProperty("city")]
		public string City { get; set; }

		[Newtonsoft.Json.JsonProperty("email")]
		public string Email { get; set; }

		[Newtonsoft.Json.JsonProperty("imContact")]
		public string ImContact { get; set; }

		[Newtonsoft.Json.JsonProperty("notes")]
		public string Notes { get; set; }

		[Newtonsoft.Json.JsonProperty("phoneNumbers")]
		public System.Collections.Generic.ICollection<PhoneBookPrivatePhoneNumber> PhoneNumbers { get; set; } = new System.Collections.ObjectModel.Collection<PhoneBookPrivatePhoneNumber>();
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class PhoneBookPrivateResponse
	{
		[Newtonsoft.Json.JsonProperty("id")]
		public int Id { get; set; }

		[Newtonsoft.Json.JsonProperty("displayAs")]
		public string DisplayAs { get; set; }

		[Newtonsoft.Json.JsonProperty("firstName")]
		public string FirstName { get; set; }

		[Newtonsoft.Json.JsonProperty("lastName")]
		public string LastName { get; set; }

		[Newtonsoft.Json.JsonProperty("company")]
		public string Company { get; set; }

		[Newtonsoft.Json.JsonProperty("address1")]
		public string Address1 { get; set; }

		[Newtonsoft.Json.JsonProperty("address2")]
		public string Address2 { get; set; }

		[Newtonsoft.Json.JsonProperty("postalCode")]
		public string PostalCode { get; set; }

		[Newtonsoft.Json.JsonProperty("city")]
		public string City { get; set; }

		[Newtonsoft.Json.JsonProperty("email")]
		public string Email { get; set; }

		[Newtonsoft.Json.JsonProperty("imContact")]
		public string ImContact { get; set; }

		[Newtonsoft.Json.JsonProperty("notes")]
		public string Notes { get; set; }

		[Newtonsoft.Json.JsonProperty("phoneNumbers")]
		public System.Collections.Generic.ICollection<PhoneBookPrivatePhoneNumber> PhoneNumbers { get; set; } = new System.Collections.ObjectModel.Collection<PhoneBookPrivatePhoneNumber>();
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class ProvisionedQuickDiallingRequest
	{
		[Newtonsoft.Json.JsonProperty("buttonId")]
		public int ButtonId { get; set; }

		[Newtonsoft.Json.JsonProperty("caption")]
		public string Caption { get; set; }

		[Newtonsoft.Json.JsonProperty("phoneNumber")]
		public string PhoneNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("imAddress")]
		public string ImAddress { get; set; }

		[Newtonsoft.Json.JsonProperty("internal")]
		public bool Internal { get; set; }

		[Newtonsoft.Json.JsonProperty("diallingNow")]
		public bool DiallingNow { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class ProvisionedQuickDiallingsRequest
	{
		[Newtonsoft.Json.JsonProperty("provisionedQuickDiallings")]
		public System.Collections.Generic.ICollection<ProvisionedQuickDiallingRequest> ProvisionedQuickDiallings { get; set; } = new System.Collections.ObjectModel.Collection<ProvisionedQuickDiallingRequest>();
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class ProvisionSettingContainerResponse
	{
		[Newtonsoft.Json.JsonProperty("settings")]
		public System.Collections.Generic.ICollection<ProvisionSettingResponse> Settings { get; set; } = new System.Collections.ObjectModel.Collection<ProvisionSettingResponse>();

		[Newtonsoft.Json.JsonProperty("hotkeys")]
		public System.Collections.Generic.ICollection<ProvisionSettingResponse> Hotkeys { get; set; } = new System.Collections.ObjectModel.Collection<ProvisionSettingResponse>();
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class ProvisionSettingResponse
	{
		[Newtonsoft.Json.JsonProperty("keyId")]
		public int KeyId { get; set; }

		[Newtonsoft.Json.JsonProperty("keyName")]
		public string KeyName { get; set; }

		[Newtonsoft.Json.JsonProperty("value")]
		public string Value { get; set; }

		[Newtonsoft.Json.JsonProperty("clientOnly")]
		public bool ClientOnly { get; set; }

		[Newtonsoft.Json.JsonProperty("required")]
		public bool Required { get; set; }

		[Newtonsoft.Json.JsonProperty("provisionLevel")]
		public ModelProvisionLevel ProvisionLevel { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class ProvisionSettingUpdateRequest
	{
		[Newtonsoft.Json.JsonProperty("keyName")]
		public string KeyName { get; set; }

		[Newtonsoft.Json.JsonProperty("value")]
		public string Value { get; set; }

		[Newtonsoft.Json.JsonProperty("valueType")]
		public ProvisionSettingModelValueType ValueType { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class ProvisionSettingUpdatesRequest
	{
		[Newtonsoft.Json.JsonProperty("provisionSettings")]
		public System.Collections.Generic.ICollection<ProvisionSettingUpdateRequest> ProvisionSettings { get; set; } = new System.Collections.ObjectModel.Collection<ProvisionSettingUpdateRequest>();
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class QueueCallHistoryListEntryRepresentation
	{
		[Newtonsoft.Json.JsonProperty("callLogId")]
		public int CallLogId { get; set; }

		[Newtonsoft.Json.JsonProperty("customerId")]
		public int CustomerId { get; set; }

		[Newtonsoft.Json.JsonProperty("callTime")]
		public string CallTime { get; set; }

		[Newtonsoft.Json.JsonProperty("sectionId")]
		public int? SectionId { get; set; }

		[Newtonsoft.Json.JsonProperty("sectionName")]
		public string SectionName { get; set; }

		[Newtonsoft.Json.JsonProperty("waitDuration")]
		public string WaitDuration { get; set; }

		[Newtonsoft.Json.JsonProperty("callDuration")]
		public string CallDuration { get; set; }

		[Newtonsoft.Json.JsonProperty("queueId")]
		public int QueueId { get; set; }

		[Newtonsoft.Json.JsonProperty("queueName")]
		public string QueueName { get; set; }

		[Newtonsoft.Json.JsonProperty("queueNumber")]
		public string QueueNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("agentUserAccountId")]
		public int? AgentUserAccountId { get; set; }

		[Newtonsoft.Json.JsonProperty("agentFirstName")]
		public string AgentFirstName { get; set; }

		[Newtonsoft.Json.JsonProperty("agentLastName")]
		public string AgentLastName { get; set; }

		[Newtonsoft.Json.JsonProperty("agentExtension")]
		public string AgentExtension { get; set; }

		[Newtonsoft.Json.JsonProperty("callerName")]
		public string CallerName { get; set; }

		[Newtonsoft.Json.JsonProperty("callerNumber")]
		public string CallerNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("status")]
		public QueueCallStatusRepresentation Status { get; set; }

		[Newtonsoft.Json.JsonProperty("infoData")]
		public CallerHistoryInfoRepresentation InfoData { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class QueueLiveAndAgentStatus
	{
		[Newtonsoft.Json.JsonProperty("queueId")]
		public int QueueId { get; set; }

		[Newtonsoft.Json.JsonProperty("bezeichnung")]
		public string Bezeichnung { get; set; }

		[Newtonsoft.Json.JsonProperty("agentStatus")]
		public AgentStatus? AgentStatus { get; set; }

		[Newtonsoft.Json.JsonProperty("statusTimeSeconds")]
		public int StatusTimeSeconds { get; set; }

		[Newtonsoft.Json.JsonProperty("agentsOnline")]
		public int AgentsOnline { get; set; }

		[Newtonsoft.Json.JsonProperty("agentsOffline")]
		public int AgentsOffline { get; set; }

		[Newtonsoft.Json.JsonProperty("agentsPaused")]
		public int AgentsPaused { get; set; }

		[Newtonsoft.Json.JsonProperty("agentsReworking")]
		public int AgentsReworking { get; set; }

		[Newtonsoft.Json.JsonProperty("waitingCallers")]
		public int WaitingCallers { get; set; }

		[Newtonsoft.Json.JsonProperty("activeCalls")]
		public int ActiveCalls { get; set; }

		[Newtonsoft.Json.JsonProperty("totalCalls")]
		public int TotalCalls { get; set; }

		[Newtonsoft.Json.JsonProperty("totalCallsSeconds")]
		public int TotalCallsSeconds { get; set; }

		[Newtonsoft.Json.JsonProperty("totalPauseSeconds")]
		public int TotalPauseSeconds { get; set; }

		[Newtonsoft.Json.JsonProperty("totalReworkingSeconds")]
		public int TotalReworkingSeconds { get; set; }

		[Newtonsoft.Json.JsonProperty("forcedLogoutAt")]
		public System.DateTimeOffset? ForcedLogoutAt { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class QuickDiallingResponse
	{
		[Newtonsoft.Json.JsonProperty("buttonId")]
		public int ButtonId { get; set; }

		[Newtonsoft.Json.JsonProperty("caption")]
		public string Caption { get; set; }

		[Newtonsoft.Json.JsonProperty("phoneNumber")]
		public string PhoneNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("imAddress")]
		public string ImAddress { get; set; }

		[Newtonsoft.Json.JsonProperty("internal")]
		public bool Internal { get; set; }

		[Newtonsoft.Json.JsonProperty("diallingNow")]
		public bool DiallingNow { get; set; }

		[Newtonsoft.Json.JsonProperty("estimatedEmail")]
		public string EstimatedEmail { get; set; }

		[Newtonsoft.Json.JsonProperty("estimatedFullNumber")]
		public string EstimatedFullNumber { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class QuickLoginCredentialsRepresentation
	{
		[Newtonsoft.Json.JsonProperty("status")]
		public QuickLoginCodeStateRepresentation Status { get; set; }

		[Newtonsoft.Json.JsonProperty("result")]
		public QuickLoginCredentialsResultRepresentation Result { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class QuickLoginCredentialsResultRepresentation
	{
		[Newtonsoft.Json.JsonProperty("username")]
		public string Username { get; set; }

		[Newtonsoft.Json.JsonProperty("refreshToken")]
		public string RefreshToken { get; set; }

		[Newtonsoft.Json.JsonProperty("quickLoginCodeRemainingUsageCount")]
		public int? QuickLoginCodeRemainingUsageCount { get; set; }

		[Newtonsoft.Json.JsonProperty("quickLoginCodeValidUntil")]
		public System.DateTimeOffset? QuickLoginCodeValidUntil { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class QuickLoginResolveRepresentation
	{
		[Newtonsoft.Json.JsonProperty("code")]
		public string Code { get; set; }

		[Newtonsoft.Json.JsonProperty("clientId")]
		public string ClientId { get; set; }

		[Newtonsoft.Json.JsonProperty("clientDisplayName")]
		public string ClientDisplayName { get; set; }

		[Newtonsoft.Json.JsonProperty("userAgent")]
		public string UserAgent { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class SmsSendRequest
	{
		[Newtonsoft.Json.JsonProperty("recipient")]
		public string Recipient { get; set; }

		[Newtonsoft.Json.JsonProperty("text")]
		public string Text { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class SmsSendResponse
	{
		[Newtonsoft.Json.JsonProperty("sent")]
		public bool? Sent { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class UserInfoRepresentation
	{
		[Newtonsoft.Json.JsonProperty("customerId")]
		public int? CustomerId { get; set; }

		[Newtonsoft.Json.JsonProperty("sectionId")]
		public int? SectionId { get; set; }

		[Newtonsoft.Json.JsonProperty("participantId")]
		public int? ParticipantId { get; set; }

		[Newtonsoft.Json.JsonProperty("userAccountId")]
		public int UserAccountId { get; set; }

		[Newtonsoft.Json.JsonProperty("username")]
		public string Username { get; set; }

		[Newtonsoft.Json.JsonProperty("firstName")]
		public string FirstName { get; set; }

		[Newtonsoft.Json.JsonProperty("lastName")]
		public string LastName { get; set; }

		[Newtonsoft.Json.JsonProperty("email")]
		public string Email { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class VersionResponse
	{
		[Newtonsoft.Json.JsonProperty("serverVersion")]
		public string ServerVersion { get; set; }

		[Newtonsoft.Json.JsonProperty("buildInfos")]
		public string BuildInfos { get; set; }

		[Newtonsoft.Json.JsonProperty("apiVersion")]
		public int ApiVersion { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class VoiceMailConfigurationAvailabilityResponse
	{
		[Newtonsoft.Json.JsonProperty("configurationAvailable")]
		public bool ConfigurationAvailable { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class VoiceMessageResponse
	{
		[Newtonsoft.Json.JsonProperty("id")]
		public long Id { get; set; }

		[Newtonsoft.Json.JsonProperty("messageNumber")]
		public long MessageNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("duration")]
		public int Duration { get; set; }

		[Newtonsoft.Json.JsonProperty("queueId")]
		public int? QueueId { get; set; }

		[Newtonsoft.Json.JsonProperty("queueName")]
		public string QueueName { get; set; }

		[Newtonsoft.Json.JsonProperty("callerId")]
		public string CallerId { get; set; }

		[Newtonsoft.Json.JsonProperty("callerName")]
		public string CallerName { get; set; }

		[Newtonsoft.Json.JsonProperty("callerNumber")]
		public string CallerNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("estimatedEmail")]
		public string EstimatedEmail { get; set; }

		[Newtonsoft.Json.JsonProperty("estimatedFullNumber")]
		public string EstimatedFullNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("newMessage")]
		public bool NewMessage { get; set; }

		[Newtonsoft.Json.JsonProperty("originTime")]
		public string OriginTime { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class VoiceMessageUpdateRequest
	{
		[Newtonsoft.Json.JsonProperty("id")]
		public long Id { get; set; }

		[Newtonsoft.Json.JsonProperty("read")]
		public bool Read { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class VoipCtiCallRequest
	{
		[Newtonsoft.Json.JsonProperty("ownNumber")]
		public string OwnNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("targetNumber")]
		public string TargetNumber { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class VoipCtiCallResponse
	{
		[Newtonsoft.Json.JsonProperty("success")]
		public bool? Success { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCode("NSwag", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class Client
	{
		private System.Net.Http.HttpClient _httpClient;
		private static System.Lazy<Newtonsoft.Json.JsonSerializerSettings> _settings = new System.Lazy<Newtonsoft.Json.JsonSerializerSettings>(() => new Newtonsoft.Json.JsonSerializerSettings { Converters = { new Newtonsoft.Json.Converters.StringEnumConverter() } }, true);

		public Client(System.Net.Http.HttpClient httpClient)
		{
			_httpClient = httpClient;
		}

		public string BaseUrl { get; set; }

		public string UAProductName { get; set; }

		public string UAProductVersion { get; set; }

		public string UAComment { get; set; }

		public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<ParticipantResponse>> FindParticipantsAsync(string number, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<System.Collections.Generic.ICollection<ParticipantResponse>>("GET", "participants", Query(("number", number)), null, cancellationToken);

		public System.Threading.Tasks.Task<AuthenticationInfoResponse> GetAuthenticationInfoAsync(System.Threading.CancellationToken cancellationToken)
			=> SendAsync<AuthenticationInfoResponse>("GET", "authentication/info", null, null, cancellationToken);

		public System.Threading.Tasks.Task<UserInfoRepresentation> GetUserInfoAsync(System.Threading.CancellationToken cancellationToken)
			=> SendAsync<UserInfoRepresentation>("GET", "users/me", null, null, cancellationToken);

		public System.Threading.Tasks.Task<ParticipantInfoResponse> GetParticipantInfoAsync(System.Threading.CancellationToken cancellationToken)
			=> SendAsync<ParticipantInfoResponse>("GET", "participants/me", null, null, cancellationToken);

		public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<CallHistoryResponse>> FindCallHistoriesAsync(System.Collections.Generic.IEnumerable<CallHistoryRequestTypeFilter> callType, int hoursBack, int numberItems, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<System.Collections.Generic.ICollection<CallHistoryResponse>>("GET", "callhistories", Query(("callType", callType), ("hoursBack", hoursBack), ("numberItems", numberItems)), null, cancellationToken);

		public System.Threading.Tasks.Task<PageResponseCallerHistoryListEntryRepresentation> ListCallHistoriesAsync(int customerId, int? page, int? size, System.Collections.Generic.IEnumerable<string> sort, string searchText, System.Collections.Generic.IEnumerable<CallerHistorySearchFilterAttributeRepresentation> searchAttributes, System.Collections.Generic.IEnumerable<CallHistoryTypeRepresentation> typeFilters, string callTimeFrom, string callTimeTill, int? sectionId, int? sipId, bool? callDurationGreaterThanZero, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<PageResponseCallerHistoryListEntryRepresentation>("GET", $"customers/{customerId}/callhistories", Query(("page", page), ("size", size), ("sort", sort), ("searchText", searchText), ("searchAttributes", searchAttributes), ("typeFilters", typeFilters), ("callTimeFrom", callTimeFrom), ("callTimeTill", callTimeTill), ("sectionId", sectionId), ("sipId", sipId), ("callDurationGreaterThanZero", callDurationGreaterThanZero)), null, cancellationToken);

		public System.Threading.Tasks.Task UpdateCallHistoryFlagsAsync(long id, CallHistoryUpdateRequest body, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<object>("PUT", $"callhistories/{id}", null, body, cancellationToken);

		public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<VoiceMessageResponse>> FindVoiceMessagesAsync(int? queueId, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<System.Collections.Generic.ICollection<VoiceMessageResponse>>("GET", "voicemessages", Query(("queueId", queueId)), null, cancellationToken);

		public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<byte[]>> GetVoiceMessageDataAsync(long id, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<System.Collections.Generic.ICollection<byte[]>>("GET", $"voicemessages/{id}/data", null, null, cancellationToken);

		public System.Threading.Tasks.Task UpdateVoiceMessageReadFlagsAsync(long id, VoiceMessageUpdateRequest body, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<object>("PUT", $"voicemessages/{id}", null, body, cancellationToken);

		public System.Threading.Tasks.Task DeleteVoiceMessageAsync(long id, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<object>("DELETE", $"voicemessages/{id}", null, null, cancellationToken);

		public System.Threading.Tasks.Task<VoiceMailConfigurationAvailabilityResponse> IsVoiceMailConfigurationAvailableAsync(System.Threading.CancellationToken cancellationToken)
			=> SendAsync<VoiceMailConfigurationAvailabilityResponse>("GET", "voicemessages/configuration", null, null, cancellationToken);

		public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<QuickDiallingResponse>> FindQuickDiallingsAsync(SipDeviceModel sipDevice, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<System.Collections.Generic.ICollection<QuickDiallingResponse>>("GET", "quickdiallings", Query(("sipDevice", sipDevice)), null, cancellationToken);

		public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<QuickDiallingResponse>> FindProvisionedQuickDiallingsAsync(System.Threading.CancellationToken cancellationToken)
			=> SendAsync<System.Collections.Generic.ICollection<QuickDiallingResponse>>("GET", "quickdiallings/provisioned", null, null, cancellationToken);

		public System.Threading.Tasks.Task SaveProvisionedQuickDiallingsAsync(ProvisionedQuickDiallingsRequest body, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<object>("PUT", "quickdiallings/provisioned", null, body, cancellationToken);

		public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<ProvisionSettingResponse>> FindProvisionSettingsAsync(ProvisionSettingModelSettingType settingType, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<System.Collections.Generic.ICollection<ProvisionSettingResponse>>("GET", "provisionsettings", Query(("settingType", settingType)), null, cancellationToken);

		public System.Threading.Tasks.Task<ProvisionSettingContainerResponse> FindAllProvisionedSettingsAsync(System.Threading.CancellationToken cancellationToken)
			=> SendAsync<ProvisionSettingContainerResponse>("GET", "provisionsettings/all", null, null, cancellationToken);

		public System.Threading.Tasks.Task SaveProvisionSettingsAsync(ProvisionSettingModelSettingType settingType, ProvisionSettingUpdatesRequest body, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<object>("PUT", "provisionsettings", Query(("settingType", settingType)), body, cancellationToken);

		public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<PhoneBookPrivateResponse>> FindPhoneBookPrivateAsync(System.Threading.CancellationToken cancellationToken)
			=> SendAsync<System.Collections.Generic.ICollection<PhoneBookPrivateResponse>>("GET", "phonebooks/private", null, null, cancellationToken);

		public System.Threading.Tasks.Task<PhoneBookPrivateResponse> CreatePhoneBookPrivateAsync(PhoneBookPrivateRequest body, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<PhoneBookPrivateResponse>("POST", "phonebooks/private", null, body, cancellationToken);

		public System.Threading.Tasks.Task<PhoneBookPrivateResponse> UpdatePhoneBookPrivateAsync(int id, PhoneBookPrivateRequest body, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<PhoneBookPrivateResponse>("PUT", $"phonebooks/private/{id}", null, body, cancellationToken);

		public System.Threading.Tasks.Task DeletePhoneBookPrivateAsync(int id, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<object>("DELETE", $"phonebooks/private/{id}", null, null, cancellationToken);

		public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<PhoneBookGlobalResponse>> FindPhoneBookGlobalsAsync(string city, string company, string firstName, string lastName, string phoneNumber, string simpleSearchExpression, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<System.Collections.Generic.ICollection<PhoneBookGlobalResponse>>("GET", "phonebooks/global", Query(("city", city), ("company", company), ("firstName", firstName), ("lastName", lastName), ("phoneNumber", phoneNumber), ("simpleSearchExpression", simpleSearchExpression)), null, cancellationToken);

		public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<DialplanRedirectSettingResponse>> GetRedirectSettingsAsync(System.Threading.CancellationToken cancellationToken)
			=> SendAsync<System.Collections.Generic.ICollection<DialplanRedirectSettingResponse>>("GET", "redirectsettings", null, null, cancellationToken);

		public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<DialplanRedirectSettingResponse>> SaveAndActivateRedirectSettingsAsync(DialplanRedirectSettingsRequest body, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<System.Collections.Generic.ICollection<DialplanRedirectSettingResponse>>("PUT", "redirectsettings", null, body, cancellationToken);

		public System.Threading.Tasks.Task<VersionResponse> VersionAsync(System.Threading.CancellationToken cancellationToken)
			=> SendAsync<VersionResponse>("GET", "version", null, null, cancellationToken);

		public System.Threading.Tasks.Task<ClientUpdateInfoResponse> ClientUpdateInfoAsync(string clientOs, string clientOsVersion, string clientOsBuild, string clientVersion, bool preReleaseAccepted, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<ClientUpdateInfoResponse>("GET", "client/updateinfo", Query(("clientOs", clientOs), ("clientOsVersion", clientOsVersion), ("clientOsBuild", clientOsBuild), ("clientVersion", clientVersion), ("preReleaseAccepted", preReleaseAccepted)), null, cancellationToken);

		public System.Threading.Tasks.Task<ClientStatusRepresentation> GetClientStatusAsync(System.Threading.CancellationToken cancellationToken)
			=> SendAsync<ClientStatusRepresentation>("GET", "client/status", null, null, cancellationToken);

		public System.Threading.Tasks.Task<AgentInfo> GetAgentStatusAsync(System.Threading.CancellationToken cancellationToken)
			=> SendAsync<AgentInfo>("GET", "agent/status", null, null, cancellationToken);

		public System.Threading.Tasks.Task<QueueLiveAndAgentStatus> GetQueueStatusForCurrentAgentV2Async(int queueId, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<QueueLiveAndAgentStatus>("GET", $"v2/queues/{queueId}/agentstatus", null, null, cancellationToken);

		public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<QueueLiveAndAgentStatus>> GetAllQueueStatusForCurrentAgentAsync(System.Threading.CancellationToken cancellationToken)
			=> SendAsync<System.Collections.Generic.ICollection<QueueLiveAndAgentStatus>>("GET", "queues/agentstatus", null, null, cancellationToken);

		public System.Threading.Tasks.Task<QueueLiveAndAgentStatus> SetQueueStatusForCurrentAgentV2Async(int queueId, AgentStatus status, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<QueueLiveAndAgentStatus>("PUT", $"v2/queues/{queueId}/agentstatus", Query(("status", status)), null, cancellationToken);

		public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<QueueLiveAndAgentStatus>> SetAllQueueStatusForCurrentAgentAsync(AgentStatus status, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<System.Collections.Generic.ICollection<QueueLiveAndAgentStatus>>("PUT", "queues/agentstatus", Query(("status", status)), null, cancellationToken);

		public System.Threading.Tasks.Task<PageResponseQueueCallHistoryListEntryRepresentation> FindQueueLogEntriesAsync(int customerId, int? page, int? size, System.Collections.Generic.IEnumerable<string> sort, string searchText, System.Collections.Generic.IEnumerable<SearchTextAttributeRepresentation> searchAttributes, string callTimeFrom, string callTimeTill, int? sectionId, int? agentUseraccountId, System.Collections.Generic.IEnumerable<int> queueIds, System.Collections.Generic.IEnumerable<QueueCallStatusRepresentation> statusSet, System.Collections.Generic.IEnumerable<CallerHistoryInfoCallbackStatusRepresentation> callbackStatusSet, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<PageResponseQueueCallHistoryListEntryRepresentation>("GET", $"customers/{customerId}/queuelogs", Query(("page", page), ("size", size), ("sort", sort), ("searchText", searchText), ("searchAttributes", searchAttributes), ("callTimeFrom", callTimeFrom), ("callTimeTill", callTimeTill), ("sectionId", sectionId), ("agentUseraccountId", agentUseraccountId), ("queueIds", queueIds), ("statusSet", statusSet), ("callbackStatusSet", callbackStatusSet)), null, cancellationToken);

		public System.Threading.Tasks.Task<QueueCallHistoryListEntryRepresentation> FindQueueLogEntryAsync(int customerId, int queueCallLogId, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<QueueCallHistoryListEntryRepresentation>("GET", $"customers/{customerId}/queuelogs/{queueCallLogId}", null, null, cancellationToken);

		public System.Threading.Tasks.Task<CallerHistoryInfoRepresentation> FindQueueLogEntryInfoAsync(int customerId, int queueCallLogId, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<CallerHistoryInfoRepresentation>("GET", $"customers/{customerId}/queuelogs/{queueCallLogId}/info", null, null, cancellationToken);

		public System.Threading.Tasks.Task<CallerHistoryInfoRepresentation> CreateQueueLogEntryInfoAsync(int customerId, int queueCallLogId, CallerHistoryInfoRepresentation body, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<CallerHistoryInfoRepresentation>("POST", $"customers/{customerId}/queuelogs/{queueCallLogId}/info", null, body, cancellationToken);

		public System.Threading.Tasks.Task<CallerHistoryInfoRepresentation> UpdateQueueLogEntryInfoAsync(int customerId, int queueCallLogId, CallerHistoryInfoRepresentation body, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<CallerHistoryInfoRepresentation>("PUT", $"customers/{customerId}/queuelogs/{queueCallLogId}/info", null, body, cancellationToken);

		public System.Threading.Tasks.Task<SmsSendResponse> SendSmsAsync(SmsSendRequest body, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<SmsSendResponse>("POST", "sms", null, body, cancellationToken);

		public System.Threading.Tasks.Task<VoipCtiCallResponse> MakeCtiCallAsync(VoipCtiCallRequest body, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<VoipCtiCallResponse>("POST", "voip/cticall", null, body, cancellationToken);

		public System.Threading.Tasks.Task<CallInfoResponse> GetCallInfoAsync(string extension, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<CallInfoResponse>("GET", $"voip/callinfo/{System.Uri.EscapeDataString(extension ?? "")}", null, null, cancellationToken);

		public System.Threading.Tasks.Task<QuickLoginCredentialsRepresentation> ResolveQuickLoginCodeAsync(QuickLoginResolveRepresentation body, System.Threading.CancellationToken cancellationToken)
			=> SendAsync<QuickLoginCredentialsRepresentation>("POST", "quicklogin/resolve", null, body, cancellationToken);

		private static System.Collections.Generic.IEnumerable<(string, object)> Query(params (string, object)[] parameters) => parameters;

		private static string ConvertToString(object value)
		{
			if (value is System.Enum)
			{
				var field = value.GetType().GetField(value.ToString());
				var attribute = field == null ? null : (System.Runtime.Serialization.EnumMemberAttribute)System.Attribute.GetCustomAttribute(field, typeof(System.Runtime.Serialization.EnumMemberAttribute));
				return attribute?.Value ?? value.ToString();
			}
			if (value is bool b)
			{
				return b ? "true" : "false";
			}
			return System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		private async System.Threading.Tasks.Task<T> SendAsync<T>(string method, string path, System.Collections.Generic.IEnumerable<(string, object)> query, object body, System.Threading.CancellationToken cancellationToken)
		{
			var urlBuilder = new System.Text.StringBuilder();
			urlBuilder.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append('/').Append(path);
			var separator = '?';
			foreach (var (name, value) in query ?? System.Linq.Enumerable.Empty<(string, object)>())
			{
				if (value == null)
				{
					continue;
				}
				var values = value is System.Collections.IEnumerable items && !(value is string) ? System.Linq.Enumerable.Cast<object>(items) : new[] { value };
				foreach (var item in values)
				{
					urlBuilder.Append(separator).Append(System.Uri.EscapeDataString(name)).Append('=').Append(System.Uri.EscapeDataString(ConvertToString(item)));
					separator = '&';
				}
			}

			using (var request = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod(method), urlBuilder.ToString()))
			{
				if (body != null)
				{
					request.Content = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body, _settings.Value), System.Text.Encoding.UTF8, "application/json");
				}
				request.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
				if (!string.IsNullOrEmpty(UAProductName))
				{
					request.Headers.TryAddWithoutValidation("User-Agent", UAProductName + "/" + UAProductVersion + (string.IsNullOrEmpty(UAComment) ? "" : " " + UAComment));
				}

				using (var response = await _httpClient.SendAsync(request, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
				{
					var headers = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IEnumerable<string>>();
					foreach (var item in response.Headers)
						headers[item.Key] = item.Value;
					var status = (int)response.StatusCode;
					var responseText = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (status < 200 || status >= 300)
					{
						throw new SwaggerException("The HTTP status code of the response was not expected (" + status + ").", status, responseText, headers, null);
					}
					if (typeof(T) == typeof(object) || string.IsNullOrEmpty(responseText))
					{
						return default(T);
					}
					try
					{
						return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(responseText, _settings.Value);
					}
					catch (Newtonsoft.Json.JsonException exception)
					{
						throw new SwaggerException("Could not deserialize the response body string as " + typeof(T).FullName + ".", status, responseText, headers, exception);
					}
				}
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCode("NSwag", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class SwaggerException : System.Exception
	{
		public int StatusCode { get; private set; }

		public string Response { get; private set; }

		public System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> Headers { get; private set; }

		public SwaggerException(string message, int statusCode, string response, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, System.Exception innerException)
			: base(message + "\n\nStatus: " + statusCode + "\nResponse: \n" + ((response == null) ? "(null)" : response.Substring(0, response.Length >= 512 ? 512 : response.Length)), innerException)
		{
			StatusCode = statusCode;
			Response = response;
			Headers = headers;
		}

		public override string ToString()
		{
			return string.Format("HTTP Response: \n\n{0}\n\n{1}", Response, base.ToString());
		}
	}
}
