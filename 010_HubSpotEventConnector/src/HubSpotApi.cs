using System.Collections.Generic;
using Newtonsoft.Json;

namespace HubSpotEventConnector
{
	public static class HubSpotApi
	{
		public static string baseUrl = "https://api.hubapi.com";
		/// <summary>
		/// The contact's page in HubSpot's web app; PluginImpl fills $DOMAIN$, $PORTALID$ and
		/// $CONTACTID$.
		/// </summary>
		public static string contactUrl = "https://$DOMAIN$/contacts/$PORTALID$/contact/$CONTACTID$";
		/// <summary>
		/// A JSON array, inserted as is into the search body.
		/// </summary>
		public static string searchProperties = "[\"firstname\",\"lastname\",\"phone\",\"mobilephone\"]";
		public static string searchContacts = "/crm/v3/objects/contacts/search";
		public static string createCall = "/crm/v3/objects/calls";
		public static string accountDetails = "/account-info/v3/details";
	}

	public class HubSpotContact
	{
		[JsonProperty("id", Required = Required.Always)]
		public string Id { get; set; }
	}

	public class HubSpotContacts
	{
		[JsonProperty("total", Required = Required.Always)]
		public int Total { get; set; }

		[JsonProperty("results", Required = Required.Always)]
		public ICollection<HubSpotContact> Results { get; set; }
	}

	public class HubSpotAccountDetails
	{
		[JsonProperty("portalId", Required = Required.Always)]
		public long PortalId { get; set; }

		[JsonProperty("uiDomain", Required = Required.Always)]
		public string UIDomain { get; set; }
	}
}
