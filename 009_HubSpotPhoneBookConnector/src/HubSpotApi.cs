/*
 * Describes the HubSpot contacts endpoint and the JSON shapes of its list response. GetList in
 * PluginImpl fills the $LIMIT$ placeholder and puts baseUrl in front. Newtonsoft then maps each
 * page onto HubSpotContacts: a collection of contacts, each with an id and a property bag, plus an
 * optional paging link to the next page.
 */
using System.Collections.Generic;

namespace HubSpotPhoneBookConnector
{
    public static class HubSpotApi
    {
        /// <summary>
        /// Not readonly: Utils.LoadValues replaces it when the registry holds a non-empty baseUrl
        /// value.
        /// </summary>
        public static string baseUrl = "https://api.hubapi.com";
        public static string contactProperties = "firstname,lastname,zip,city,address,company,email,mobilephone,phone";
        /// <summary>
        /// Built once when the type initializes, so later changes to contactProperties don't reach
        /// this string. $LIMIT$ stays literal until GetList replaces it, for example with 100 to
        /// give limit=100.
        /// </summary>
        public static string getContacts = $"/crm/v3/objects/contacts?limit=$LIMIT$&archived=false&properties={contactProperties}";
    }

    /// <summary>
    /// AllowNull means each key must appear in the JSON but may carry null. A contact whose
    /// properties object lacks one of these keys fails deserialization.
    /// </summary>
    public class HubSpotContactProperties
    {
        [Newtonsoft.Json.JsonProperty("firstname", Required = Newtonsoft.Json.Required.AllowNull)]
        public string Firstname { get; set; }

        [Newtonsoft.Json.JsonProperty("lastname", Required = Newtonsoft.Json.Required.AllowNull)]
        public string Lastname { get; set; }

        [Newtonsoft.Json.JsonProperty("phone", Required = Newtonsoft.Json.Required.AllowNull)]
        public string Phone { get; set; }

        [Newtonsoft.Json.JsonProperty("mobilephone", Required = Newtonsoft.Json.Required.AllowNull)]
        public string Mobilephone { get; set; }

        [Newtonsoft.Json.JsonProperty("city", Required = Newtonsoft.Json.Required.AllowNull)]
        public string City { get; set; }

        [Newtonsoft.Json.JsonProperty("zip", Required = Newtonsoft.Json.Required.AllowNull)]
        public string Zip { get; set; }

        [Newtonsoft.Json.JsonProperty("address", Required = Newtonsoft.Json.Required.AllowNull)]
        public string Address { get; set; }

        [Newtonsoft.Json.JsonProperty("company", Required = Newtonsoft.Json.Required.AllowNull)]
        public string Company { get; set; }

        [Newtonsoft.Json.JsonProperty("email", Required = Newtonsoft.Json.Required.AllowNull)]
        public string Email { get; set; }
    }

    public class HubSpotContact
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Always)]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("properties", Required = Newtonsoft.Json.Required.Always)]
        public HubSpotContactProperties Properties { get; set; }
    }

    public class HubSpotContactPagingNext
    {
        [Newtonsoft.Json.JsonProperty("after", Required = Newtonsoft.Json.Required.Always)]
        public string After { get; set; }

        [Newtonsoft.Json.JsonProperty("link", Required = Newtonsoft.Json.Required.Always)]
        public string Link { get; set; }
    }

    public class HubSpotContactPaging
    {
        [Newtonsoft.Json.JsonProperty("next", Required = Newtonsoft.Json.Required.Always)]
        public HubSpotContactPagingNext Next { get; set; }
    }

    public class HubSpotContacts
    {
        [Newtonsoft.Json.JsonProperty("results", Required = Newtonsoft.Json.Required.Always)]
        public System.Collections.Generic.ICollection<HubSpotContact> Results { get; set; }

        /// <summary>
        /// DisallowNull lets paging be absent, which leaves Paging null and tells GetList there is
        /// no next page. If paging is present, its next object and that object's link must both be
        /// non-null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("paging", Required = Newtonsoft.Json.Required.DisallowNull)]
        public HubSpotContactPaging Paging { get; set; }

        public string ToJson() => Newtonsoft.Json.JsonConvert.SerializeObject(this, new Newtonsoft.Json.JsonSerializerSettings());
        public static HubSpotContacts FromJson(string data) => Newtonsoft.Json.JsonConvert.DeserializeObject<HubSpotContacts>(data, new Newtonsoft.Json.JsonSerializerSettings());
    }
}
