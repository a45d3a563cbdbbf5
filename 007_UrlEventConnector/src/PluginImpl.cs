/*
 * Receives call events from the host and turns each one into a single URL request. Every event
 * handler passes its own URL template and only-external flag to CallUrl. CallUrl skips empty
 * templates, and internal calls when the flag is set, then fills the %...% placeholders from the
 * call. It then either hands the URL to the shell or sends an HTTP GET and logs the status. The
 * settings live in static fields that Utils fills from the registry during Init and whenever the
 * options dialog opens, and the dialog overwrites them on OK.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using PhoneNumbers;

namespace UrlEventConnector
{
    /// <summary>
    /// Opens the URL configured for a call event in the browser, with the placeholders filled
    /// from the call; without the openBrowser option the URL is called in the background.
    /// </summary>
    [Export(typeof(PluginBase.IEventConnector))]
    public class PluginImpl : PluginBase.PluginLogger, PluginBase.IEventConnector, PluginBase.IPlugin
    {
        /// <summary>
        /// Placeholder tokens that FillPlaceholders replaces in a template; the options dialog
        /// lists the same constants, so renaming one changes both.
        /// </summary>
        public const string CALLER_NAME = "%CALLER_NAME%";
        public const string CALLER_NUMBER = "%CALLER_NUMBER%";
        public const string CALLEE_NAME = "%CALLEE_NAME%";
        public const string CALLEE_NUMBER = "%CALLEE_NUMBER%";
        public const string DIRECTION = "%DIRECTION%";
        public const string CALL_ID = "%CALL_ID%";
        public const string CALL_GUID = "%CALL_GUID%";
        public const string DURATION = "%DURATION%";

        // Static, so the options dialog and Utils can set them.
        public static string _urlIncoming = string.Empty;
        public static string _urlOutgoing = string.Empty;
        public static string _urlEstablished = string.Empty;
        public static string _urlCleared = string.Empty;
        public static string _urlMissed = string.Empty;
        /// <summary>
        /// The only-external flags start as false and _openBrowser as true until Utils.LoadValues
        /// reads the registry.
        /// </summary>
        public static bool _onlyExternIncoming;
        public static bool _onlyExternOutgoing;
        public static bool _onlyExternEstablished;
        public static bool _onlyExternCleared;
        public static bool _onlyExternMissed;
        /// <summary>
        /// Minimum duration of a cleared call, kept as the text the dialog edits and parsed on each
        /// cleared call.
        /// </summary>
        public static string _minimumDuration = string.Empty;
        /// <summary>
        /// Pattern in which FormatPhoneNumber replaces C, A and N; empty means the default pattern.
        /// </summary>
        public static string _numberFormat = string.Empty;
        public static bool _openBrowser = true;

        /// <summary>
        /// Set by SetLanguage; null until it runs.
        /// </summary>
        public static CultureInfo Culture { get; set; } = null;

        /// <summary>
        /// Per instance: a second Init on the same instance is ignored, while the static settings
        /// are shared by all instances.
        /// </summary>
        private bool _isInitialized = false;
        private readonly string _moduleName = "URL event connector";

        public void Init(string context, Dictionary<string, object> config)
        {
            if (_isInitialized)
            {
                return;
            }

            // A missing key leaves lang null, which counts as empty below.
            config.TryGetValue("language", out object lang);
            var language = lang != null ? (string)lang : string.Empty;

            // Order of choice: the host's language, then the legacy client's stored language, then
            // German ("deu").
            if (string.IsNullOrWhiteSpace(language))
            {
                language = Utils.GetLegacyClientSetting(Defines.REG_KEY_LANGUAGE);
            }
            SetLanguage(!string.IsNullOrWhiteSpace(language) ? language : "deu");

            Utils.LoadValues(context);

            Log(_moduleName + ": Initialized");
            _isInitialized = true;
        }

        public void Exit(string context)
        {
        }

        public void Cleanup(string context)
        {
            // Removes the stored profile for this context; DeleteValues ignores an empty context.
            Utils.DeleteValues(context);
        }

        public void SetLanguage(string languagecode)
        {
            Log(_moduleName + ": SetLanguage " + languagecode);

            // Only "enu" and "fra" are recognised; every other code, including "deu" and empty,
            // selects German.
            switch (languagecode)
            {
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

            // Sets the cultures of the calling thread only; other threads keep theirs.
            Thread.CurrentThread.CurrentUICulture = Culture;
            Thread.CurrentThread.CurrentCulture = Culture;
        }

        public void SetWhitelabelInfo(string whitelabelCompanyNameShort, string whitelabelProductName)
        {
            Defines.WhitelabelCompanyNameShort = whitelabelCompanyNameShort;
            Defines.WhitelabelProductName = whitelabelProductName;
        }

        public Enum PluginType_8778DB2A_15FD_441E_AD47_B8DADE876F69()
        {
            return PluginBase.Plugin.PluginType.EventConnector;
        }

        public PluginBase.PluginInfo GetPluginInfo()
        {
            return new PluginBase.PluginInfo
            {
                Name = Language.GetString("Common_Name"),
                Description = Language.GetString("Common_Name"),
                Author = "QuaroLin GmbH",
                Version = "1.0",
                InterfaceVersion = 1,
                PluginId = "3A7BC8D4-52A2-4D75-B2EF-97EF2531BAD8",
                Capabilities = 0,
            };
        }

        public void OnIncomingCall(PluginBase.EventConnectorCallInfo info)
        {
            CallUrl(_urlIncoming, _onlyExternIncoming, info);
        }

        public void OnOutgoingCall(PluginBase.EventConnectorCallInfo info)
        {
            CallUrl(_urlOutgoing, _onlyExternOutgoing, info);
        }

        public void OnEstablishedCall(PluginBase.EventConnectorCallInfo info)
        {
            CallUrl(_urlEstablished, _onlyExternEstablished, info);
        }

        /// <summary>
        /// A call shorter than the minimum duration (seconds) calls nothing.
        /// </summary>
        public void OnClearedCall(PluginBase.EventConnectorCallInfo info)
        {
            // A minimum that does not parse (empty or non-numeric) disables the filter. With "10",
            // a call lasting 7 returns here and one lasting 10 goes on.
            if (int.TryParse(_minimumDuration, out int minimumDuration) && info.Duration < minimumDuration)
            {
                return;
            }
            CallUrl(_urlCleared, _onlyExternCleared, info);
        }

        /// <summary>
        /// The host reports a call the caller gave up on as cancelled ringing: a missed call.
        /// </summary>
        public void OnCancelledRinging(PluginBase.EventConnectorCallInfo info)
        {
            CallUrl(_urlMissed, _onlyExternMissed, info);
        }

        public void OnPresenceStateChanged(PluginBase.EventConnectorPresenceInfo info)
        {
        }

        public void OnMyPresenceStateChanged(PluginBase.EventConnectorPresenceInfo info)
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

        private async void CallUrl(string template, bool onlyExtern, PluginBase.EventConnectorCallInfo info)
        {
            // An empty or whitespace template means the event is not configured; with the flag
            // set, internal calls are skipped too.
            if (string.IsNullOrWhiteSpace(template) || (onlyExtern && info.IsIntern))
            {
                return;
            }

            string url = FillPlaceholders(template, info);
            // Opening in the browser replaces the HTTP request, so the two never both happen for
            // one event.
            if (_openBrowser)
            {
                OpenURL(url);
                return;
            }
            Log(_moduleName + ": Call " + url);

            // Being async void, CallUrl returns to the event handler at the first await; every
            // exception from the request is caught here and only logged, as nothing awaits this
            // method.
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // The response body is not read; only the status code and reason phrase are
                    // logged.
                    var response = await client.GetAsync(url);
                    Log(_moduleName + ": " + (int)response.StatusCode + " " + response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                Log(_moduleName + ": Error: " + ex.Message);
            }
        }

        /// <summary>
        /// The remote party is the caller of an incoming call and the callee of an outgoing one;
        /// the own line is the host's own name and number.
        /// </summary>
        private string FillPlaceholders(string template, PluginBase.EventConnectorCallInfo info)
        {
            // Any direction other than Outgoing is treated as incoming.
            bool outgoing = info.CallDirection == PluginBase.EventConnectorCallDirection.Outgoing;
            string myName = info.MyName;
            string myNumber = info.MyNumber;

            // Names, numbers and the GUID are URL-escaped; escaping turns '%' into "%25", so a
            // substituted value cannot form a later placeholder. CALL_ID and DURATION go in
            // through Convert.ToString without escaping. For an outgoing call, the own line fills
            // the CALLER placeholders and the remote party fills the CALLEE ones.
            return template
                .Replace(CALLER_NAME, Escape(outgoing ? myName : info.CallerName))
                .Replace(CALLER_NUMBER, Escape(FormatPhoneNumber(outgoing ? myNumber : info.CallerNumber)))
                .Replace(CALLEE_NAME, Escape(outgoing ? info.CallerName : myName))
                .Replace(CALLEE_NUMBER, Escape(FormatPhoneNumber(outgoing ? info.CallerNumber : myNumber)))
                .Replace(DIRECTION, outgoing ? "out" : "in")
                .Replace(CALL_ID, Convert.ToString(info.CallId))
                .Replace(CALL_GUID, Escape(info.UniqueCallId))
                .Replace(DURATION, Convert.ToString(info.Duration));
        }

        private void OpenURL(string url)
        {
            Log(_moduleName + ": Open " + url);
            try
            {
                // Shell execute with the open verb lets Windows pick the program registered for
                // the URL's scheme; failures are logged, not thrown.
                Process.Start(new ProcessStartInfo
                {
                    UseShellExecute = true,
                    FileName = url,
                    Verb = "open"
                });
            }
            catch (Exception e)
            {
                Log(_moduleName + ": Error opening " + url + " (" + e.Message + ")");
            }
        }

        private static string Escape(string value)
        {
            // A null value becomes empty, so a missing name or number leaves its placeholder
            // empty.
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        private string FormatPhoneNumber(string callerNumber)
        {
            var number = callerNumber;

            try
            {
                // A number starting with '+' is read as international; any other number is read as
                // German, e.g. "0301234567" as a Berlin number.
                PhoneNumber phoneNumber = PhoneNumberUtil.GetInstance().Parse(callerNumber, callerNumber.StartsWith("+") ? null : "DE");

                // Numbers the library does not consider valid keep their original text.
                if (PhoneNumberUtil.GetInstance().IsValidNumber(phoneNumber))
                {
                    var nationalNumber = PhoneNumberUtil.GetInstance().GetNationalSignificantNumber(phoneNumber);
                    var areaCodeLength = PhoneNumberUtil.GetInstance().GetLengthOfNationalDestinationCode(phoneNumber);

                    // Example: "+49301234567" has country code 49, national significant number
                    // "301234567" and area code length 2, so A = "30" and N = "1234567"; a pattern
                    // "+C (A) N" gives "+49 (30) 1234567". The replacements are case-sensitive and
                    // run C, then A, then N, and the inserted digits contain no letters to be
                    // replaced again.
                    number = string.IsNullOrEmpty(_numberFormat) ? Defines.REGISTRY_KEY_NUMBER_FORMAT_DEFAULT : _numberFormat;
                    number = number.Replace("C", phoneNumber.CountryCode.ToString());
                    number = number.Replace("A", nationalNumber.Substring(0, areaCodeLength));
                    number = number.Replace("N", nationalNumber.Substring(areaCodeLength));
                }
            }
            catch (Exception ex)
            {
                // Parse errors, and a null number, end up here; the method then returns the input
                // as it was.
                Log(_moduleName + ": Error parsing number " + callerNumber + ": " + ex.Message);
            }

            return number;
        }
    }
}
