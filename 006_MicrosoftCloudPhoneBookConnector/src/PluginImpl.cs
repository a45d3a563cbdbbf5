/*
 * Connects a phonebook host to a user's Microsoft 365 contacts through MSAL sign-in and the
 * Microsoft Graph SDK, and returns them as PhonebookEntry lists. Init loads the stored settings
 * and calls ConnectAsync, which builds the MSAL client, gets a token through GetTokenAsync and
 * builds a new Graph client whenever the token changes. GetList drives InternalGetListAsync, which
 * fetches and maps all contacts once through GetContactsAsync and hands them out in chunks; the
 * chunk position is kept between calls under "CurrentItemIndex". The static ClientId, Username and
 * Culture are shared with the options dialog, Utils and Language.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using PluginBase;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Prompt = Microsoft.Identity.Client.Prompt;
using Microsoft.Kiota.Abstractions.Authentication;
using System.Linq;
using Microsoft.Kiota.Abstractions;
using System.Globalization;

namespace MicrosoftCloudPhoneBookConnector
{
    [Export(typeof(IPhonebookConnector))]
    public class PluginImpl : PluginLogger, IPhonebookConnector, IPlugin
	{

		/// <summary>
		/// TfOptionsDlg writes its text box value here before calling Utils.SaveValues; while it is
		/// empty, ConnectAsync returns without connecting.
		/// </summary>
		public static string ClientId = string.Empty;
		/// <summary>
		/// Used as the login hint for interactive sign-in, and replaced and saved when a token
		/// arrives for a different account.
		/// </summary>
		public static string Username = string.Empty;
		/// <summary>
		/// Largest number of entries returned by one GetList call.
		/// </summary>
		private static readonly int MAX_CHUNK_SIZE = 1000000;
		private string _moduleName = "Microsoft-Cloud phonebook connector";
		/// <summary>
		/// Delegated permissions requested for every token, both silently and interactively.
		/// </summary>
		private string[] _scopes = new string[] { "User.Read", "Mail.Read", "Contacts.Read.Shared", "Contacts.Read" };
		/// <summary>
		/// Token that _userClient was built with; a different token forces a new Graph client.
		/// </summary>
		private string _currentAccessToken = string.Empty;
		private string _context;
		/// <summary>
		/// Mapped contacts kept on this instance between chunk calls; they are fetched only while
		/// the list is empty.
		/// </summary>
		private List<PhonebookEntry> _contacts;
		/// <summary>
		/// Position of the next entry to hand out.
		/// </summary>
		private int _currentItemIndex;
		private bool _isInitialized = false;
		private static CultureInfo _culture = null;
		/// <summary>
		/// Set by SetLanguage and read by Language.GetString; while it is null, the thread's
		/// current culture is used.
		/// </summary>
		public static CultureInfo Culture
		{
			get { return _culture; }
			set { _culture = value; }
		}

		/// <summary>Initializes a new Microsoft Graph instance using user authentication</summary>
		private GraphServiceClient _userClient;

		/// <summary>Initializes a new Public Application Interface instance</summary>
		private IPublicClientApplication _clientApp;

		public PluginImpl()
        {
        }

		/// <summary>
		/// Runs once per instance. A failed connection is swallowed so the plugin still loads. The
		/// language comes from the "language" config entry, else from the legacy client setting,
		/// else it is "deu".
		/// </summary>
		public async void Init(string context, Dictionary<string, object> config)
		{
			if (_isInitialized)
			{
				// only initialize once
				return;
			}
			config.TryGetValue("language", out object objvalue);
			string language = (string)objvalue ?? string.Empty;

			_context = context;

			if (_userClient == null)
			{
				// Loads the stored settings first, because ConnectAsync needs ClientId.
				Utils.LoadValues(context);
				try
				{
					await ConnectAsync();
				}
				catch (ConnectionFailedException)
				{
				}
			}

			if (!string.IsNullOrWhiteSpace(language))
			{
				SetLanguage(language);
			}
			else
			{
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


			_isInitialized = true;
		}

		public void Exit(string context)
		{
		}

		/// <summary>
		/// Removes this context's stored settings through Utils.DeleteValues.
		/// </summary>
		public void Cleanup(string context)
		{
			Utils.DeleteValues(context);
		}

		/// <summary>
		/// Maps three-letter codes to neutral cultures, so "enu" becomes "en". Any unknown code
		/// falls back to German, the same as "deu".
		/// </summary>
		public void SetLanguage(string languagecode)
		{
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

			// Also applies the culture to the calling thread at once.
			Thread.CurrentThread.CurrentUICulture = Culture ?? CultureInfo.CurrentCulture; ;
			Thread.CurrentThread.CurrentCulture = Culture ?? CultureInfo.CurrentCulture;
		}

		public void SetWhitelabelInfo(string whitelabelCompanyNameShort, string whitelabelProductName)
		{
			Defines.WhitelabelCompanyNameShort = whitelabelCompanyNameShort;
			Defines.WhitelabelProductName = whitelabelProductName;
		}

		public PluginInfo GetPluginInfo()
		{
			// Name and Description both use the localized "Common_Name" string, and the
			// capabilities offer only list retrieval and the settings dialog.
			return new PluginInfo
			{
				Name = Language.GetString("Common_Name"),
				Description = Language.GetString("Common_Name"),
				Author = "QuaroLin GmbH",
				Date = "15.05.2023",
				Version = "1.0",
				InterfaceVersion = 2,
				PluginId = "54D65F76-F7D2-4810-B9D1-4604B70F2B84",
				Capabilities = (int)(PhoneBookConnectorCaps.HasGetList
								   | PhoneBookConnectorCaps.HasSettingsDialog),
				Icon = GetIcon()
			};
		}

		/// <summary>
		/// Reads the embedded icon.png into a byte array; returns null when the resource is missing
		/// or reading it throws.
		/// </summary>
		private byte[] GetIcon()
		{
			try
			{
				using (Stream myStreamObject = Assembly.GetExecutingAssembly().GetManifestResourceStream("MicrosoftCloudPhoneBookConnector.Resources.icon.png"))
				{
					if (myStreamObject == null)
					{
						return null;
					}

					var buffer = new byte[myStreamObject.Length];
					myStreamObject.Read(buffer, 0, buffer.Length);
					return buffer;
				}
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Connects for the first time or reconnects if the user has forced a disconnect
		/// </summary>
		/// <exception cref="ConnectionFailedException"></exception>
		public async Task<string> ConnectAsync(bool forceReconnect = false)
        {
			// With no client id there is nothing to sign in with. An empty return, not an
			// exception, signals this, and the options dialog counts it as a failed test.
			if (string.IsNullOrWhiteSpace(ClientId))
			{
				return string.Empty;
			}

			// Builds the MSAL client again on first use or when forced, for example after the
			// client id changed, so that it uses the current ClientId.
			if (_clientApp == null || forceReconnect)
			{
				_clientApp = PublicClientApplicationBuilder
					.Create(ClientId)
						.WithAuthority(AzureCloudInstance.AzurePublic, "common", true)
						.WithDefaultRedirectUri()
					.Build();
			}

			AuthenticationResult authResult = await GetTokenAsync();

			if (authResult != null)
			{
				// A different account signed in, or Username was empty, so the new name is adopted
				// and saved.
				if (authResult.Account.Username != Username)
				{
					Log(_moduleName + ": Got new username (" + authResult.Account.Username + ")");
					Username = authResult.Account.Username;
					Utils.SaveValues(_context);
				}

				string token = authResult.AccessToken;
				if (token != _currentAccessToken)
				{
					Log(_moduleName + ": Got new access token");
					_currentAccessToken = token;

					// require a graph reconnect
					if (_userClient != null)
					{
						_userClient.Dispose();
						_userClient = null;
					}

					try
					{
                        // Each new token gets a fresh client; if building it fails, _userClient
                        // stays null and the check below throws.
                        var baseBearerTokenProvider = new BaseBearerTokenAuthenticationProvider(new TokenProvider { Token = token });
                        _userClient = new GraphServiceClient(baseBearerTokenProvider, null);
					}
					catch
					{
						Log(_moduleName + ": Error creating GraphServiceClient");
					}
				}
			}

			// If no token came back but an earlier client exists, that client is kept and no
			// exception is thrown.
			if (_userClient == null)
			{
				throw new ConnectionFailedException();
			}
			return Username;
		}

		/// <summary>
		/// Tries the MSAL cache silently with the first cached account and prompts only on
		/// MsalUiRequiredException. With no known Username the user picks an account; otherwise
		/// Username is passed as a login hint with no prompt. Returns null if the user cancels or
		/// MSAL fails, and logs any other error before returning null.
		/// </summary>
		private async Task<AuthenticationResult> GetTokenAsync()
		{
			AuthenticationResult authResult = null;

			var accounts = await _clientApp.GetAccountsAsync();
			var firstAccount = accounts.FirstOrDefault();

			try
			{
				// Try to acquire an access token from the cache. If interaction is required, 
				// MSAL will throw an exception.
				authResult = await _clientApp
					.AcquireTokenSilent(_scopes, firstAccount)
					.ExecuteAsync();
			}
			catch (MsalUiRequiredException)
			{
				try
				{
					// Acquiring an access token interactively. MSAL will cache it so we can use the 
					// acquireTokenSilent call next time.
					if (string.IsNullOrWhiteSpace(Username))
					{
						authResult = await _clientApp
							.AcquireTokenInteractive(_scopes)
							.WithAccount(accounts.FirstOrDefault())
							.WithPrompt(Prompt.SelectAccount)
							.ExecuteAsync();
					}
					else
					{
						authResult = await _clientApp
							.AcquireTokenInteractive(_scopes)
							.WithPrompt(Prompt.NoPrompt)
							.WithLoginHint(Username)
							.ExecuteAsync();
					}
				}
				catch (MsalException)
				{
					// User chose not to login, when token silent failed, return null
				}
			}
			catch (Exception)
			{
				Log(_moduleName + ": Error retrieving access token");
			}
			return authResult;
		}

		public List<PhonebookEntry> GetList(string context, bool firstChunk)
		{
			// Task.Run runs the async work on the thread pool, so blocking on Result here does not
			// wait on the caller's synchronization context.
			return Task.Run(async () => await InternalGetListAsync(context, firstChunk)).Result;
		}

		/// <summary>
		/// Returns up to MAX_CHUNK_SIZE entries per call. With 2,500,000 contacts, the first call
		/// (firstChunk) fetches them all, returns indexes 0 to 999,999 and stores 1,000,000. The
		/// second call returns 1,000,000 to 1,999,999, the third is clamped to end at 2,499,999,
		/// and a fourth returns an empty list. Any exception, a failed connection included, gives
		/// null.
		/// </summary>
		private async Task<List<PhonebookEntry>> InternalGetListAsync(string context, bool firstChunk)
		{
			if (firstChunk)
			{
				// on first chunk we prepare the chunks we are about to deliver, its possible
				// that the amount of data is bigger than what is possible to transfer

				_contacts = new List<PhonebookEntry>();
				_currentItemIndex = 0;
			}
			else
			{
				// Later chunks resume from the stored index; a missing or non-int value starts
				// again at 0.
				_currentItemIndex = (Utils.GetRegistryValue(context, "CurrentItemIndex") as int?) ?? 0;
			}
			List<PhonebookEntry> entryList = new List<PhonebookEntry>();

			try
			{
				if (_contacts != null)
				{
					if (_contacts.Count == 0)
					{
						// Throws ConnectionFailedException when no Graph client can be made, and
						// the catch below turns that into null.
						await ConnectAsync();
						var contacts = await GetContactsAsync();
						if (contacts?.Value != null)
							foreach (var contact in contacts.Value)
							{
								PhonebookEntry entry = new PhonebookEntry();
								entry.Source = DataSourceType.MicrosoftCloud;
								entry.Lastname = contact.Surname ?? string.Empty;
								entry.Firstname = contact.GivenName ?? string.Empty;
								entry.Address1 = BuildAddress(contact.BusinessAddress);
								entry.Address2 = string.Empty;
								entry.PostalCode = contact.BusinessAddress?.PostalCode ?? string.Empty;
								entry.City = contact.BusinessAddress?.City ?? string.Empty;
								entry.Company = contact.CompanyName ?? string.Empty;
								// Only the first e-mail address is kept.
								entry.Email = (contact.EmailAddresses?.Count ?? 0) > 0 ?
									contact.EmailAddresses[0].Address : string.Empty;
								entry.Notes = contact.PersonalNotes ?? string.Empty;

								var businessNum = (contact.BusinessPhones?.Count ?? 0) > 0 ?
									contact.BusinessPhones[0] : string.Empty;
								var homeNum = (contact.HomePhones?.Count ?? 0) > 0 ?
									contact.HomePhones[0] : string.Empty;
								var mobileNum = contact.MobilePhone ?? string.Empty;

								entry.Numbers = new List<PhoneNumber>();

								int numberTypes = 0;

								// Only the business number is marked default, so a contact without
								// one has no default number.
								if (businessNum != string.Empty)
								{
									PhoneNumber number = new PhoneNumber();
									number.Number = businessNum;
									number.IsDefault = true;
									number.Type = PhoneNumberType.Business;
									number.UnknownTypeString = string.Empty;
									entry.Numbers.Add(number);
									numberTypes++;
								}
								if (homeNum != string.Empty)
								{
									PhoneNumber number = new PhoneNumber();
									number.Number = homeNum;
									number.IsDefault = false;
									number.Type = PhoneNumberType.Private;
									number.UnknownTypeString = string.Empty;
									entry.Numbers.Add(number);
									numberTypes++;
								}
								if (mobileNum != string.Empty)
								{
									PhoneNumber number = new PhoneNumber();
									number.Number = mobileNum;
									number.IsDefault = false;
									number.Type = PhoneNumberType.Mobile;
									number.UnknownTypeString = string.Empty;
									entry.Numbers.Add(number);
									numberTypes++;
								}

								_contacts.Add(entry);
							}
					}

					if (_contacts == null)
					{
						return null;
					}

					// return next chunk
					int maxItemIndex = _currentItemIndex + MAX_CHUNK_SIZE - 1;
					// Clamps the window to the last entry; once the index is past the end, the
					// loop below adds nothing.
					if (maxItemIndex > _contacts.Count - 1)
					{
						maxItemIndex = _contacts.Count - 1;
					}

					for (int i = _currentItemIndex; i <= maxItemIndex; i++)
					{
						entryList.Add(_contacts[i]);
					}

					_currentItemIndex = maxItemIndex + 1;
				}
			}
			catch (Exception)
			{
				return null;
			}

			// Saves the next index for this context so that a later call with firstChunk false
			// continues from here.
			Utils.SetRegistryValue(context, "CurrentItemIndex", _currentItemIndex);
			return entryList;
		}

		/// <summary>
		/// Formats "Street, PostalCode City" and leaves out empty parts. Street "Main St 1",
		/// PostalCode "12345" and City "Berlin" give "Main St 1, 12345 Berlin"; City "Berlin" alone
		/// gives "Berlin".
		/// </summary>
		private string BuildAddress(PhysicalAddress physicalAddress)
		{
			if (physicalAddress is null)
				return string.Empty;

			var address = new StringBuilder();
			address.Append(physicalAddress.Street ?? string.Empty);
			if (!string.IsNullOrWhiteSpace(physicalAddress.PostalCode)
				|| !string.IsNullOrWhiteSpace(physicalAddress.City))
			{
				if (address.Length > 0)
				{ 
					address.Append(", ");
				}
				address.Append(physicalAddress.PostalCode ?? string.Empty);

				if (!string.IsNullOrWhiteSpace(physicalAddress.PostalCode)
					&& !string.IsNullOrWhiteSpace(physicalAddress.City))
				{ 
					address.Append(" ");
				}
				address.Append(physicalAddress.City ?? string.Empty);
			}

			return address.ToString();
		}

		private async Task<ContactCollectionResponse> GetContactsAsync()
		{
			// Reached only if ConnectAsync has not produced a Graph client.
			if (_userClient == null)
			{
				throw new NullReferenceException("Graph has not been initialized for user auth");
			}

			// Requests only the fields mapped into PhonebookEntry; all response pages are
			// collected into the first one.
			var result = await _userClient.Me.Contacts.GetAsync((config) =>
			{
				config.QueryParameters.Select = new string[] { "Surname", "GivenName", "BusinessAddress", "CompanyName", "EmailAddresses", "PersonalNotes", "HomePhones", "MobilePhone", "BusinessPhones" };
			});
			var page = result;
			// The loop ends when a page has no next link or the request returns null.
			while (!string.IsNullOrEmpty(page?.OdataNextLink))
			{
				page = await _userClient.Me.Contacts.WithUrl(page.OdataNextLink).GetAsync();
				if (page?.Value != null && result.Value != null)
				{
					result.Value.AddRange(page.Value);
				}
			}
			return result;
		}

		public List<PhonebookEntry> Search(string context, string searchParams)
		{
			// does not suppport this, parameter is only present because interface needs it
			return null;
		}

		/// <summary>
		/// Removes the first cached MSAL account, and does nothing when there is no MSAL client or
		/// no cached account.
		/// </summary>
		internal async Task LogoutAsync()
		{
			if (_clientApp != null)
			{
				var accounts = await _clientApp.GetAccountsAsync();
				if (accounts.Any())
				{
					try
					{
						await _clientApp.RemoveAsync(accounts.FirstOrDefault());
					}
					catch (MsalException)
					{
						Log(_moduleName + ": Error logging out");
					}
				}
			}
		}

		/// <summary>
		/// Shows the options dialog modally. On OK it reconnects, forcing a new MSAL client only if
		/// the dialog changed ClientId, and swallows a failed connection.
		/// </summary>
		public async void OpenSettings(string context)
		{
			Log(_moduleName + ": OpenSettings called (" + context + ")");
			var oldClientID = ClientId;
			TfOptionsDlg dlg = new TfOptionsDlg(context, this);
			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// do a stop-start cycle here
				try
				{
					await ConnectAsync(forceReconnect: oldClientID != ClientId);
				}
				catch (ConnectionFailedException)
				{
				}
			}
		}

		public bool DeleteEntry(string context, int id)
		{
			// does not suppport this, parameter is only present because interface needs it
			return false; ;
		}

		public bool UpdateEntry(string context, PhonebookEntry entry)
		{
			// does not suppport this, parameter is only present because interface needs it
			return false; ;
		}

		public PhonebookEntry CreateEntry(string context, PhonebookEntry entry)
		{
			// does not suppport this, parameter is only present because interface needs it
			return null;
		}
	}
}
