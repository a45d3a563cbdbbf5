namespace QUAROZO.Domain.Services.Rest
{
    using System = global::System;

    #pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended."
    #pragma warning disable 114 // Disable "CS0114 '{derivedDto}.RaisePropertyChanged(String)' hides inherited member 'dtoBase.RaisePropertyChanged(String)'. To make the current member override that implementation, add the override keyword. Otherwise add the new keyword."
    #pragma warning disable 472 // Disable "CS0472 The result of the expression is always 'false' since a value of type 'Int32' is never equal to 'null' of type 'Int32?'
    #pragma warning disable 162 // Disable "CS0162 Unreachable code"
    #pragma warning disable 219 // Disable "CS0219 The variable 'XXX' is assigned but its value is never used

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum PhoneBookNumberTypeModel
    {

        [System.Runtime.Serialization.EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 0,

        [System.Runtime.Serialization.EnumMember(Value = "BUSINESS")]
        BUSINESS = 1,

        [System.Runtime.Serialization.EnumMember(Value = "BUSINESS_2")]
        BUSINESS_2 = 2,

        [System.Runtime.Serialization.EnumMember(Value = "PRIVATE")]
        PRIVATE = 3,

        [System.Runtime.Serialization.EnumMember(Value = "PRIVATE_2")]
        PRIVATE_2 = 4,

        [System.Runtime.Serialization.EnumMember(Value = "OTHER")]
        OTHER = 5,

        [System.Runtime.Serialization.EnumMember(Value = "OTHER_2")]
        OTHER_2 = 6,

        [System.Runtime.Serialization.EnumMember(Value = "OTHER_3")]
        OTHER_3 = 7,

        [System.Runtime.Serialization.EnumMember(Value = "OTHER_4")]
        OTHER_4 = 8,

        [System.Runtime.Serialization.EnumMember(Value = "FAX_PRIVATE")]
        FAX_PRIVATE = 9,

        [System.Runtime.Serialization.EnumMember(Value = "FAX_BUSINESS")]
        FAX_BUSINESS = 10,

        [System.Runtime.Serialization.EnumMember(Value = "FAX_OTHER")]
        FAX_OTHER = 11,

        [System.Runtime.Serialization.EnumMember(Value = "ISDN")]
        ISDN = 12,

        [System.Runtime.Serialization.EnumMember(Value = "PAGER")]
        PAGER = 13,

        [System.Runtime.Serialization.EnumMember(Value = "MAIN")]
        MAIN = 14,

        [System.Runtime.Serialization.EnumMember(Value = "MOBILE")]
        MOBILE = 15,

        [System.Runtime.Serialization.EnumMember(Value = "MOBILE_2")]
        MOBILE_2 = 16,

        [System.Runtime.Serialization.EnumMember(Value = "COMPANY")]
        COMPANY = 17,

        [System.Runtime.Serialization.EnumMember(Value = "CAR")]
        CAR = 18,

        [System.Runtime.Serialization.EnumMember(Value = "ASSISTANT")]
        ASSISTANT = 19,

        [System.Runtime.Serialization.EnumMember(Value = "RADIO")]
        RADIO = 20,

        [System.Runtime.Serialization.EnumMember(Value = "TELEX")]
        TELEX = 21,

        [System.Runtime.Serialization.EnumMember(Value = "TEXTPHONE")]
        TEXTPHONE = 22,

        [System.Runtime.Serialization.EnumMember(Value = "CALLBACK")]
        CALLBACK = 23,

        [System.Runtime.Serialization.EnumMember(Value = "INTERN")]
        INTERN = 24,

    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ParticipantFilterAttributeRepresentation
    {

        [System.Runtime.Serialization.EnumMember(Value = "INTERNAL_NUMBER")]
        INTERNAL_NUMBER = 0,

        [System.Runtime.Serialization.EnumMember(Value = "EXTERNAL_NUMBER")]
        EXTERNAL_NUMBER = 1,

        [System.Runtime.Serialization.EnumMember(Value = "FIRST_NAME")]
        FIRST_NAME = 2,

        [System.Runtime.Serialization.EnumMember(Value = "LAST_NAME")]
        LAST_NAME = 3,

        [System.Runtime.Serialization.EnumMember(Value = "EMAIL")]
        EMAIL = 4,

        [System.Runtime.Serialization.EnumMember(Value = "USERNAME")]
        USERNAME = 5,

    }

}

#pragma warning restore  108
#pragma warning restore  114
#pragma warning restore  472
#pragma warning restore  162
#pragma warning restore  219
