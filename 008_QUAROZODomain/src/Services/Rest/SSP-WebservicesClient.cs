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

}
