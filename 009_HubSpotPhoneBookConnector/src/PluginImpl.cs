/*
 * Implements the phonebook connector that is exported to the host through MEF. Init picks a UI
 * language and loads the access token and base URL from the registry. The host then pulls contacts
 * page by page through GetList, and each call throttles itself, fetches up to 100 contacts via
 * ExecuteRequestAsync and maps them to PhonebookEntry objects. The next-page link is kept in
 * instance state between calls. The token lives in a static field shared with the settings dialog
 * and Utils, so a saved token reaches the next request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using PluginBase;

namespace HubSpotPhoneBookConnector
{
    using System.ComponentModel.Composition;
    using static HubSpotPhoneBookConnector.Properties.Resources;

    [Export(typeof(IPhonebookConnector))]
    public class PluginImpl : PluginLogger, IPhonebookConnector
    {
        // Settings
        public static string AccessToken = string.Empty;

        /// <summary>
        /// Static so Language.GetString, which has no plugin instance, can read the culture chosen
        /// by SetLanguage. It stays null until SetLanguage runs.
        /// </summary>
        public static System.Globalization.CultureInfo Culture
        {
            get { return _culture; }   // get method
            set { _culture = value; }  // set method
        }

        private JsonHandler _json = new JsonHandler();
        private static readonly int MAX_CHUNK_SIZE = 100;
        /// <summary>
        /// Next-page link from the previous response. An empty value means the list is exhausted,
        /// so a follow-up GetList returns an empty chunk.
        /// </summary>
        private string _pagingNextUrl = string.Empty;
        private List<PhonebookEntry> _contacts;
        private DateTime? _lastCallTimeStamp = DateTime.MinValue;

        private string _moduleName = "HubSpot phonebook connector";
        private static System.Globalization.CultureInfo _culture = null;

        private bool _isInitialized = false;
        //-----------------------------------------------------------------------
        // constructor
        //-----------------------------------------------------------------------
        public PluginImpl()
        {
        }

        //-----------------------------------------------------------------------
        // init / exit
        //-----------------------------------------------------------------------
        public void Init(string context, Dictionary<string, object> config)
        {
            // Repeated Init calls are ignored, so the language and registry values are set up only
            // once per instance.
            if (_isInitialized)
                return;

            // Sprache: 

            // 1. Thirparty Konfiguration hat Vorang
            config.TryGetValue(Defines.REG_KEY_LANGUAGE, out object objLanguageCode);
            string sLanguageCode = objLanguageCode != null ? (string)objLanguageCode : string.Empty;

            if (!string.IsNullOrWhiteSpace(sLanguageCode))
            {
                SetLanguage(sLanguageCode);
            } else
            {
                // 2. Sprache aus Registry holen (Globale Einstellung)
                sLanguageCode = Utils.GetLegacyClientSetting(Defines.REG_KEY_LANGUAGE);

                if (!string.IsNullOrWhiteSpace(sLanguageCode))
                {
                    SetLanguage(sLanguageCode);
                }
                else
                {
                    // Wenn alles nix bringt, nehmen wir mal "Deutsch"
                    SetLanguage("deu");
                }
            }
            // Loads the token and the base URL before the first GetList builds its URL.
            Utils.LoadValues(context);
            _isInitialized = true;      
        }

        public void Exit(string context)
        {
        }

        public void Cleanup(string context)
        {
            // Removes the whole registry subtree for this context. DeleteValues ignores an empty
            // context, so the shared root values are kept.
            Utils.DeleteValues(context);
        }

        public void SetLanguage(string languagecode)
        {
            // Maps the host's three-letter codes to neutral cultures, for example enu to en. Any
            // other code, such as ita, falls back to de.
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

            // Also switches the calling thread right away, so resources read on it afterwards use
            // the new language.
            Thread.CurrentThread.CurrentUICulture = Culture ?? System.Globalization.CultureInfo.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = Culture ?? System.Globalization.CultureInfo.CurrentCulture;
        }

        public void SetWhitelabelInfo(string whitelabelCompanyNameShort, string whitelabelProductName)
        {
            // Settings loaded or saved after this call use a registry path built from the new
            // company name.
            Defines.WhitelabelCompanyNameShort = whitelabelCompanyNameShort;
            Defines.WhitelabelProductName = whitelabelProductName;
        }

        public PluginInfo GetPluginInfo()
        {
            PluginInfo info = new PluginInfo
            {
                Name = Language.GetString("Common_Name"),
                Description = Language.GetString("Common_Name"),
                Author = "QuaroLin GmbH",
                Date = "13.03.2024",
                Version = "1.0",
                InterfaceVersion = 1,
                PluginId = "FA70CD66-4484-4ED6-A7D9-4ACC2755A87A",
                Capabilities = 6,
                Icon = GetIcon()
            };

            return info;
        }

        /// <summary>
        /// Returns the embedded PNG's bytes. It returns null when the resource is missing or
        /// reading it throws, leaving the host without an icon.
        /// </summary>
        private byte[] GetIcon()
        {
            try
            {
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HubSpotPhoneBookConnector.Resources.icon.png"))
                {
                    if (stream == null)
                        return null;
                    byte[] buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, buffer.Length);
                    return buffer;
                }
            }
            catch
            {
            }
            return null;
        }

        public List<PhonebookEntry> GetList(string context, bool firstChunk)
        {
            // Default first-page URL: with MAX_CHUNK_SIZE at 100, it is baseUrl followed by the
            // contacts path with limit=100.
            string pageUrl = HubSpotApi.baseUrl + HubSpotApi.getContacts.Replace("$LIMIT$", Convert.ToString(MAX_CHUNK_SIZE));

            // Nicht nur bei den Chunks den Delay, sondern generell bei jedem Request einhalten um das gebannt werden zu vermeiden (auch im settings-menü sind kurze Verzögerungen drin)
            TimeSpan delay = DateTime.Now - (_lastCallTimeStamp ?? DateTime.Now);

            // Keeps at least 150 ms between requests. If the last call was 40 ms ago, delay is 40
            // ms and the thread sleeps 110 ms.
            if (delay < TimeSpan.FromMilliseconds(150))
            {
                Thread.Sleep(150 - (int)delay.TotalMilliseconds);
            }
            _lastCallTimeStamp = DateTime.Now;

            // A first chunk restarts paging and clears the stored next link. Later chunks follow
            // the link saved from the previous response.
            if (firstChunk)
            {
                _contacts = new List<PhonebookEntry>();
                _pagingNextUrl = string.Empty;
            }
            else
            {
                // url from last chunk reponse
                pageUrl = _pagingNextUrl;
            }

            List<PhonebookEntry> chunk = new List<PhonebookEntry>();

            // An empty URL means the previous page had no paging link, so an empty chunk is
            // returned to mark the end of the list.
            if (!string.IsNullOrEmpty(pageUrl))
            {
                try
                {
                    // Reloads registry values on every request, so a token saved in the settings
                    // dialog is used right away. A changed base URL only affects the next
                    // first-chunk URL, because this one was built above.
                    Utils.LoadValues(context);

                    // Blocks until the page arrives. ExecuteRequestAsync does its work on a pool
                    // thread with ConfigureAwait(false), so waiting here does not depend on the
                    // caller's synchronization context.
                    var response = ExecuteRequestAsync(pageUrl).Result;
                    if (response != null)
                    {
                        // The JSON contract requires a next object whenever paging is present, so
                        // only Paging itself needs the null check.
                        _pagingNextUrl = response.Paging?.Next.Link ?? string.Empty;

                        foreach (var contact in response.Results)
                        {
                            chunk.Add(CreatePhonebbokEntry(contact));
                        }
                    }
                    else
                    {
                        // A failed request is reported as null, not as the end of the list.
                        return null;
                    }
                }
                catch (Exception)
                {
                    // Exceptions from loading values, from the request or from mapping also yield
                    // null, the same failure signal as a failed request.
                    return null;
                }
            }

            return chunk;
        }

        private async Task<HubSpotContacts> ExecuteRequestAsync(string url)
        {
            Log("Requesting URL: " + url);

            return await Task.Run<HubSpotContacts>(async () =>
            {
                try
                {
                    // A new HttpClient is made for each request and carries the current
                    // AccessToken as a Bearer header.
                    using (var client = new HttpClient())
                    {
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
                        using (var request = new HttpRequestMessage())
                        {
                            request.Method = new HttpMethod("GET");
                            request.RequestUri = new Uri(url, UriKind.RelativeOrAbsolute);

                            // ResponseHeadersRead returns as soon as the headers arrive, leaving
                            // the body to be read from the content afterwards.
                            var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
                            if (response == null || response.Content == null)
                            {
                                return null;
                            }

                            // Any status from 200 to 399 counts as success. Statuses of 400 and
                            // above are logged with their code and reason, and the method returns
                            // null.
                            if ((int)response.StatusCode >= 200 && (int)response.StatusCode < 400)
                            {
                                string strResponseData = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                                var objectResponse = await _json.ReadObjectResponseAsync<HubSpotContacts>(response).ConfigureAwait(false);
                                if (objectResponse.Object != null)
                                {
                                    return objectResponse.Object;
                                }
                            }
                            else
                            {
                                Log($"Request failed: {response.StatusCode} {response.ReasonPhrase ?? string.Empty} ({url})");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Network, URI and deserialization errors are logged here rather than passed
                    // on, so the caller only sees null.
                    Log($"Request failed: {ex.Message} ({url})");
                }

                return null;
            });
        }

        /// <summary>
        /// Copies the contact's properties one-to-one and always adds two numbers, business phone
        /// first and mobile second, even when either value is null.
        /// </summary>
        private PhonebookEntry CreatePhonebbokEntry(HubSpotContact contact) => new PhonebookEntry
        {
            Source = DataSourceType.HubSpot,
            Firstname = contact.Properties.Firstname,
            Lastname = contact.Properties.Lastname,
            City = contact.Properties.City,
            PostalCode = contact.Properties.Zip,
            Address1 = contact.Properties.Address,
            Email = contact.Properties.Email,
            Company = contact.Properties.Company,
            Numbers = new List<PhoneNumber>()
                {
                    new PhoneNumber { Number = contact.Properties.Phone, Type = PhoneNumberType.Business },
                    new PhoneNumber { Number = contact.Properties.Mobilephone, Type = PhoneNumberType.Mobile }
                }
        };

        public List<PhonebookEntry> Search(string context, string searchParams)
        {
            return null;
        }

        public void OpenSettings(string context)
        {
            // Logs the call, then shows the settings dialog modally for this context. The method
            // returns only after the dialog closes.
            Log(_moduleName + ": OpenSettings called (" + context + ")");

            //Open the Dialog
            new TfOptionsDlg(context).ShowDialog();
        }

        public bool DeleteEntry(string context, int id)
        {
            return false;
        }

        public bool UpdateEntry(string context, PhonebookEntry entry)
        {
            return false;
        }

        public PhonebookEntry CreateEntry(string context, PhonebookEntry entry)
        {
            return null;
        }
    }
}
