/*
 * Links telephony call events to HubSpot. On an external incoming or outgoing call, it searches
 * HubSpot contacts for the remote number with the stored bearer token. If exactly one contact
 * matches, it opens that contact's page and stores the contact id under the call id. When the call
 * is cleared or ringing is cancelled, that entry is removed and a call record tied to the contact
 * is posted. Init must run first: it sets the culture, loads the token and base URL from the
 * registry, and fetches the account details that the contact URL needs. Every call handler takes
 * one static semaphore, so handlers run one at a time and share the contact map safely.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PluginBase;

namespace HubSpotEventConnector
{
	/// <summary>
	/// Exported through MEF as an IEventConnector so a host can discover this connector among its
	/// plugins.
	/// </summary>
	[System.ComponentModel.Composition.Export(typeof(IEventConnector))]
	public class PluginImpl :
		PluginLogger,
		PluginBase.IEventConnector,
		PluginBase.IPlugin
	{
		/// <summary>
		/// Sent as the bearer token on every HubSpot request; it is filled by Utils.LoadValues and
		/// stays empty until then.
		/// </summary>
		public static string AccessToken = string.Empty;

		/// <summary>
		/// Stays null until Init's account lookup succeeds; the call handlers log and skip opening
		/// the contact page while it is null.
		/// </summary>
		private HubSpotAccountDetails _accountDetails;
		/// <summary>
		/// Static with a count of 1, so it serializes call handling across all instances, not just
		/// this one.
		/// </summary>
		private static SemaphoreSlim _mutex = new SemaphoreSlim(1, 1);
		/// <summary>
		/// Set only after the account lookup has finished, so later Init calls return at once.
		/// </summary>
		private bool _isInitialized;
		private JsonHandler _json = new JsonHandler();

		private string _moduleName = "HubSpot event connector";

		/// <summary>
		/// Maps a host call id to the HubSpot contact id found when the call began; the cleared and
		/// cancelled-ringing handlers remove entries from it.
		/// </summary>
		private Dictionary<int, string> _contactForCallId = new Dictionary<int, string>();

		private int _maxInternLength = 4;

		private string _debugId = Guid.NewGuid().ToString();

		/// <summary>
		/// Set by SetLanguage and shared by every instance.
		/// </summary>
		public static CultureInfo Culture { get; set; } = null;

		public PluginImpl()
		{
		}

		public async void Init(string context, Dictionary<string, object> config)
		{
			if (_isInitialized) return;

			// A language entry must be a string and maxInternLength must be a boxed int, or the
			// casts throw.
			config.TryGetValue("language", out object value);
			var language = value != null ? (string)value : string.Empty;

			config.TryGetValue("maxInternLength", out value);
			_maxInternLength = value != null ? (int)value : 4;

			// Precedence is the host config first, then the legacy client registry setting, then
			// "deu".
			if (!string.IsNullOrWhiteSpace(language))
			{
				SetLanguage(language);
			}
			else
			{
				// The registry path is built from the whitelabel names stored by
				// SetWhitelabelInfo.
				language = Utils.GetLegacyClientSetting(Defines.REG_KEY_LANGUAGE);
				if (!string.IsNullOrWhiteSpace(language))
				{
					SetLanguage(language);
				}
				else
				{
					SetLanguage("deu");
				}
			}

			// Must come before the account lookup, which needs the token and base URL this loads.
			Utils.LoadValues(context);

			// Returns null on any failure, and the flag below is still set.
			_accountDetails = await GetAccountDetailsAsync();

			_isInitialized = true;
		}

		public void Exit(string context)
		{
		}

		/// <summary>
		/// Removes this context's registry subtree; an empty context leaves the registry untouched.
		/// </summary>
		public void Cleanup(string context)
		{
			Utils.DeleteValues(context);
		}

		public void SetLanguage(string languagecode)
		{
			Log(_moduleName + ": SetLanguage " + languagecode);

			// Maps three-letter codes to neutral cultures; an unknown code such as "ita" falls
			// back to German.
			switch (languagecode)
			{
				case "deu":
					Culture = new CultureInfo("de");
					break;
				case "enu":
					Culture = new CultureInfo("en");
					break;
				case "fra":
					Culture = new CultureInfo("fr");
					break;
				default:
					Culture = new CultureInfo("de");
					break;
			}

			// Sets both the resource culture and the formatting culture of the calling thread.
			Thread.CurrentThread.CurrentUICulture = Culture ?? CultureInfo.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = Culture ?? CultureInfo.CurrentCulture;
		}

		public void SetWhitelabelInfo(string whitelabelCompanyNameShort, string whitelabelProductName)
		{
			Defines.WhitelabelCompanyNameShort = whitelabelCompanyNameShort;
			Defines.WhitelabelProductName = whitelabelProductName;
		}

		/// <summary>
		/// Reports to the host that this plugin is an event connector.
		/// </summary>
		public Enum PluginType_8778DB2A_15FD_441E_AD47_B8DADE876F69()
		{
			return Plugin.PluginType.EventConnector;
		}

		/// <summary>
		/// Name and Description both come from the same localized resource; Icon is null when the
		/// embedded PNG can't be read.
		/// </summary>
		public PluginInfo GetPluginInfo()
		{
			return new PluginInfo
			{
				Name = Language.GetString("Common_Name"),
				Description = Language.GetString("Common_Name"),
				Author = "QuaroLin GmbH",
				Date = "06.03.2024",
				Version = "1.0",
				InterfaceVersion = 1,
				PluginId = "A514C8A4-7F8B-43D1-98CA-0401CB22D9B2",
				Capabilities = 0,
				Icon = GetIcon()
			};
		}

		/// <summary>
		/// Reads the embedded PNG into a byte array sized from the stream length; a missing
		/// resource or any exception yields null.
		/// </summary>
		private byte[] GetIcon()
		{
			try
			{
				using Stream iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HubSpotEventConnector.Resources.icon.png");
				if (iconStream == null) return null;

				var buffer = new byte[iconStream.Length];
				iconStream.Read(buffer, 0, buffer.Length);
				return buffer;
			}
			catch { }

			return null;
		}

		/// <summary>
		/// Runs the async work on the thread pool and blocks on it, so the host's call returns only
		/// after the lookup and the page launch.
		/// </summary>
		public void OnIncomingCall(EventConnectorCallInfo info)
		{
			Task.Run(
				async () =>
				{
					await _mutex.WaitAsync();

					try
					{
						// Internal calls are ignored; returning inside try still releases the
						// semaphore in finally.
						if (info.IsIntern) return;

						HubSpotContacts result = await SearchForNumberAsync(info.CallerNumber);
						// Null means the request failed or did not return 200; Total 0 means no
						// contact matched.
						if (result == null || result.Total == 0)
						{
							Log(_moduleName + ": Failed resolving number " + info.CallerNumber);
							return;
						}

						if (_accountDetails == null)
						{
							Log(_moduleName + ": Missing account details");
							return;
						}

						// With several matches, no page opens and nothing is stored, so the later
						// clear or cancel logs a missing contact and posts no call.
						if (result.Total > 1)
						{
							Log(_moduleName + ": Ambiguous contacts for number " + info.CallerNumber);
							return;
						}

						// Single throws unless Results has exactly one element, and the catch
						// below logs that; a null Results stores an empty id.
						var contactId = result.Results?.Single().Id ?? string.Empty;
						// Overwrites any earlier entry for the same call id.
						_contactForCallId[info.CallId] = contactId;

						// Fills the template placeholders, e.g. PortalId 123 and contact id 501
						// replace $PORTALID$ and $CONTACTID$.
						string url = HubSpotApi.contactUrl
							.Replace("$DOMAIN$", _accountDetails.UIDomain)
							.Replace("$PORTALID$", Convert.ToString(_accountDetails.PortalId))
							.Replace("$CONTACTID$", contactId);

						OpenURL(url);
					}
					catch (Exception ex)
					{
						Log(_moduleName + ": Error handling incoming call: " + ex.Message);
					}
					finally
					{
						_mutex.Release();
					}
				}).Wait();
		}

		/// <summary>
		/// Mirrors the incoming handler; CallerNumber holds the remote party here too, which
		/// matches CreateCallAsync using it as hs_call_to_number for outgoing calls.
		/// </summary>
		public void OnOutgoingCall(EventConnectorCallInfo info)
		{
			Task.Run(
				async () =>
				{
					await _mutex.WaitAsync();

					try
					{
						if (info.IsIntern) return;

						HubSpotContacts result = await SearchForNumberAsync(info.CallerNumber);
						if (result == null || result.Total == 0)
						{
							Log(_moduleName + ": Failed resolving number " + info.CallerNumber);
							return;
						}

						if (_accountDetails == null)
						{
							Log(_moduleName + ": Missing account details");
							return;
						}

						if (result.Total > 1)
						{
							Log(_moduleName + ": Ambiguous contacts for number " + info.CallerNumber);
							return;
						}

						var contactId = result.Results?.Single().Id ?? string.Empty;
						_contactForCallId[info.CallId] = contactId;

						string url = HubSpotApi.contactUrl
							.Replace("$DOMAIN$", _accountDetails.UIDomain)
							.Replace("$PORTALID$", Convert.ToString(_accountDetails.PortalId))
							.Replace("$CONTACTID$", contactId);

						OpenURL(url);
					}
					catch (Exception ex)
					{
						Log(_moduleName + ": Error handling outgoing call: " + ex.Message);
					}
					finally
					{
						_mutex.Release();
					}
				}).Wait();
		}

		public void OnEstablishedCall(EventConnectorCallInfo info)
		{
		}

		/// <summary>
		/// Removes the entry before posting, so each call is posted at most once even if both clear
		/// and cancel events arrive.
		/// </summary>
		public void OnClearedCall(EventConnectorCallInfo info)
		{
			Task.Run(
				async () =>
				{
					await _mutex.WaitAsync();

					if (_contactForCallId.TryGetValue(info.CallId, out string contactId))
					{
						_contactForCallId.Remove(info.CallId);
						await CreateCallAsync(info, contactId);
					}
					else
					{
						Log(_moduleName + ": OnClearedCall. Missing contact info for number " + info.CallerNumber);
					}

					_mutex.Release();
				}).Wait();
		}

		/// <summary>
		/// Same flow as OnClearedCall; whichever of the two events runs first for a call id takes
		/// the stored contact.
		/// </summary>
		public void OnCancelledRinging(EventConnectorCallInfo info)
		{
			Task.Run(
				async () =>
				{
					await _mutex.WaitAsync();

					if (_contactForCallId.TryGetValue(info.CallId, out string contactId))
					{
						_contactForCallId.Remove(info.CallId);
						await CreateCallAsync(info, contactId);
					}
					else
					{
						Log(_moduleName + ": OnCancelledRinging. Missing contact info for number " + info.CallerNumber);
					}

					_mutex.Release();
				}).Wait();
		}

		public void OnPresenceStateChanged(EventConnectorPresenceInfo info)
		{
		}

		public void OnMyPresenceStateChanged(EventConnectorPresenceInfo info)
		{
		}

		public void OnStartUp()
		{
		}

		public void OnShutDown()
		{
		}

		public void OpenSettings(string context)
		{
			Log(_moduleName + ": OpenSettings called (" + context + ")");
			new OptionsDlg(context).ShowDialog();
		}

		public void InitialzeSettings(string context)
		{
		}

		/// <summary>
		/// POSTs a search with the number as the query term and returns the parsed contacts on 200;
		/// any other status or exception is logged and yields null.
		/// </summary>
		private async Task<HubSpotContacts> SearchForNumberAsync(string number)
		{
			Log(_moduleName + ": SearchForNumber " + number);

			try
			{
				using HttpClient client = new HttpClient();
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);

				using var request = new HttpRequestMessage();
				// Stripping tabs and CRLFs turns the verbatim template into compact JSON; the
				// number is escaped, while searchProperties is inserted as-is and must already be
				// valid JSON.
				string query = $@"
								{{
									""query"":{ToJsonString(number)},
									""properties"":{HubSpotApi.searchProperties}
								}}".Replace("\t", "").Replace("\r\n", "");

				var content = new StringContent(query);
				content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
				request.Content = content;
				request.Method = new HttpMethod("POST");

				string url = HubSpotApi.baseUrl + HubSpotApi.searchContacts;
				// RelativeOrAbsolute accepts any base URL from the registry; with no BaseAddress
				// on the client, a relative result makes SendAsync throw, and the catch logs it.
				request.RequestUri = new Uri(url, UriKind.RelativeOrAbsolute);

				// Execute
				var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);

				if (response.StatusCode == System.Net.HttpStatusCode.OK)
				{
					var responseData = await response.Content.ReadAsStringAsync().ConfigureAwait(true);

					// A parse that yields no object falls through to the null return.
					var data = await _json.ReadObjectResponseAsync<HubSpotContacts>(response).ConfigureAwait(false);
					if (data.Object != null)
					{
						return data.Object;
					}
				}
				else
				{
					Log($"{_moduleName}: Request failed: {response.StatusCode} {response.ReasonPhrase ?? string.Empty}");
				}
			}
			catch (Exception e)
			{
				Log(_moduleName + ": Request failed: " + e.Message);
			}

			return null;
		}

		/// <summary>
		/// Builds a HubSpot call record with timing, numbers, status and direction, associates it
		/// with the contact, and treats 201 Created as success.
		/// </summary>
		private async Task CreateCallAsync(EventConnectorCallInfo info, string contactId)
		{
			Log(_moduleName + ": CreateCall for " + info.CallerNumber);

			if (string.IsNullOrWhiteSpace(contactId))
			{
				Log(_moduleName + ": CreateCall failed due to missing contact id (number: " + info.CallerNumber + ")");
			}

			try
			{
				using HttpClient client = new HttpClient();
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);

				using var request = new HttpRequestMessage();
				// The timestamp uses the start time, or the end time when the start is
				// DateTime.MinValue. Duration is multiplied by 1000, so 42 becomes "42000". The to
				// and from numbers swap by direction: an incoming call goes from CallerNumber to
				// MyNumber.
				string callData = $@"
								{{
									""properties"": {{
										""hs_timestamp"":""{Utils.GetUTCTimeString(info.CallStartTime != DateTime.MinValue ? info.CallStartTime : info.CallEndTime)}"",
										""hs_call_duration"":""{Convert.ToString(info.Duration * 1000)}"",
										""hs_call_to_number"":{ToJsonString(info.CallDirection == EventConnectorCallDirection.Incoming ? info.MyNumber : info.CallerNumber)},
										""hs_call_from_number"":{ToJsonString(info.CallDirection == EventConnectorCallDirection.Incoming ? info.CallerNumber : info.MyNumber)},
										""hs_call_status"":""{Utils.TranslateCallEndReasonToHubSpotStatus(info.CallEndReason)}"",
										""hs_call_disposition"":""{Utils.TranslateCallEndReasonToHubSpotDisposition(info.CallEndReason)}"",
										""hs_call_direction"":""{(info.CallDirection == EventConnectorCallDirection.Incoming ? "INBOUND" : "OUTBOUND")}""
									}},
									""associations"": [
										{{
											""to"": {{
												""id"": {contactId}
											}},
											""types"": [
												{{
													""associationCategory"": ""HUBSPOT_DEFINED"",
													""associationTypeId"": 194
												}}
											]
										}}
									]
								}}".Replace("\t", "").Replace("\r\n", "");

				var content = new StringContent(callData);
				content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
				request.Content = content;
				request.Method = new HttpMethod("POST");

				string url = HubSpotApi.baseUrl + HubSpotApi.createCall;
				request.RequestUri = new Uri(url, UriKind.RelativeOrAbsolute);

				// Execute
				var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);

				// Only 201 counts as success; any other status, including 200, is logged as a
				// failure.
				if (response.StatusCode == System.Net.HttpStatusCode.Created)
				{
					var responseData = await response.Content.ReadAsStringAsync().ConfigureAwait(true);
					return;
				}
				else
				{
					Log($"{_moduleName}: Request failed: {response.StatusCode} {response.ReasonPhrase ?? string.Empty}");
				}
			}
			catch (Exception e)
			{
				Log(_moduleName + ": Request failed: " + e.Message);
			}
		}

		/// <summary>
		/// GETs the account details used to build contact page URLs and returns null on a non-200
		/// status or any exception.
		/// </summary>
		private async Task<HubSpotAccountDetails> GetAccountDetailsAsync()
		{
			Log(_moduleName + ": GetAccountDetails");

			try
			{
				using HttpClient client = new HttpClient();
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);

				using var request = new HttpRequestMessage();
				request.Method = new HttpMethod("GET");

				string url = HubSpotApi.baseUrl + HubSpotApi.accountDetails;
				request.RequestUri = new Uri(url, UriKind.RelativeOrAbsolute);

				// Execute
				var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);

				if (response.StatusCode == System.Net.HttpStatusCode.OK)
				{
					var responseData = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

					var data = await _json.ReadObjectResponseAsync<HubSpotAccountDetails>(response).ConfigureAwait(false);
					if (data.Object != null)
					{
						return data.Object;
					}
				}
				else
				{
					Log($"{_moduleName}: Request failed: {response.StatusCode} {response.ReasonPhrase ?? string.Empty}");
				}
			}
			catch (Exception e)
			{
				Log(_moduleName + ": Request failed: " + e.Message);
			}

			return null;
		}

		/// <summary>
		/// Produces a quoted, escaped JSON literal, e.g. a"b becomes "a\"b"; null becomes an empty
		/// quoted string.
		/// </summary>
		private static string ToJsonString(string value)
		{
			return JsonConvert.ToString(value ?? string.Empty);
		}

		/// <summary>
		/// With shell execute, the URL is handed to the operating system's default handler; a
		/// launch failure is only logged.
		/// </summary>
		private void OpenURL(string url)
		{
			try
			{
				var psi = new ProcessStartInfo
				{
					UseShellExecute = true,
					FileName = url,
					Verb = "open"
				};

				Process.Start(psi);
			}
			catch (Exception e)
			{
				Log(_moduleName + ": Error opening " + url + " (" + e.Message + ")");
			}
		}
	}
}
