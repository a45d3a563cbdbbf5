using Microsoft.Win32;
using System.Net.Http;
using System.Globalization;
using System.Net;

using PhoneNumbers;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;

namespace TANSSEventConnector;

/// <summary>
/// Class representing the plugin implementation.
/// </summary>
[Export(typeof(PluginBase.IEventConnector))]
public class PluginImpl : PluginBase.PluginLogger, PluginBase.IEventConnector, PluginBase.IPlugin
{
    #region members

    private bool _isInitialized = false;
    public static string _mitarbeiterID = string.Empty;
    public static string _tanssUrl = string.Empty;
    public static string _tlsVersion = string.Empty;
    public static string _numberFormat = string.Empty;

    private readonly string _moduleName = "TANSS event connector";

    public static CultureInfo Culture { get; set; } = null;

    // configrable values 
    private int _maxInternLength = 4;
    // ~configrable values 

    private readonly string _debugId = Guid.NewGuid().ToString();

    #endregion members

    #region construction

    /// <summary>
    /// Initializes a new instance of the <see cref="PluginImpl"/> class.
    /// </summary>
    public PluginImpl()
    {
    }

    #endregion construction

    #region interface IPlugin

    /// <summary>
    /// Initialize the plugin
    /// </summary>
    /// <parameter name="context">calling context</parameter>
    /// <parameter name="config">needed configuration values</parameter>
    public void Init(string context, Dictionary<string, object> config)
    {
        // Repeat calls on the same instance are ignored, so language and settings are read only
        // once.
        if (_isInitialized)
        {
            return;
        }

        // read language and maxInternLength
        config.TryGetValue("language", out object lang);
        // A non-string value throws InvalidCastException. A missing key gives an empty string.
        var language = lang != null ? (string)lang : string.Empty;

        config.TryGetValue("maxInternLength", out object val);
        // Only a boxed int is accepted, and any other type throws. A missing key gives 4.
        _maxInternLength = val != null ? (int)val : 4;

        // language und kultur zuweisen
        if (!String.IsNullOrWhiteSpace(language))
        {
            // moderne clients liefern die sprache aus
            SetLanguage(language);
        }
        else
        {
            // alternativ die alte bestimmung der sprache
            language = Utils.GetLegacyClientSetting("language");

            if (!String.IsNullOrWhiteSpace(language))
            {
                SetLanguage(language);
            }
            else
            {
                // notfalls zur not default deutsch
                SetLanguage("deu");
            }
        }

        Utils.LoadValues(context); // load w/o GUI (model/view...)

        this.Log(_moduleName + ": Initialized");
        this.Log($"{_moduleName}: Mitarbeiter-ID: {_mitarbeiterID}, TLS-Version: {_tlsVersion}, Numberformat: {_numberFormat}, TANSS-URL: {_tanssUrl}");
        // Set last, so an exception earlier in Init lets a later call try again.
        _isInitialized = true;
    }

    /// <summary>
    /// Stop the PluginImpl
    /// </summary>
    /// <parameter name="context">calling context</parameter>
    public void Exit(string context)
    {
    }

    /// <summary>
    /// Cleanup and delete values
    /// </summary>
    /// <param name="context"></param>
    public void Cleanup(string context)
    {
        Utils.DeleteValues(context);
    }

    public void SetLanguage(string languagecode)
    {
        this.Log(_moduleName + ": SetLanguage " + languagecode);

        // Unknown codes fall back to German, the same as "deu".
        switch (languagecode)
        {
            case "deu":
                // deutsch
                Culture = new CultureInfo("de");
                break;
            case "enu":
                // englisch
                Culture = new CultureInfo("en");
                break;
            case "fra":
                // franzoesisch
                Culture = new CultureInfo("fr");
                break;
            default:
                // deutsch
                Culture = new CultureInfo("de");
                break;
        }

        // set UI language since GetString() is only called when UI is visible
        Thread.CurrentThread.CurrentUICulture = Culture ?? System.Globalization.CultureInfo.CurrentCulture;
        // Culture is never null here because every branch assigns it.
        Thread.CurrentThread.CurrentCulture = Culture ?? System.Globalization.CultureInfo.CurrentCulture;
    }

    /// <summary>
    /// APP_REGISTRY_PATH is built from the company name, so this changes which registry key is used
    /// from now on.
    /// </summary>
    public void SetWhitelabelInfo(string whitelabelCompanyNameShort, string whitelabelProductName)
    {
        Defines.WhitelabelCompanyNameShort = whitelabelCompanyNameShort;
        Defines.WhitelabelProductName = whitelabelProductName;
    }

    /// <summary>
    /// Returns the type.
    /// </summary>
    public Enum PluginType_8778DB2A_15FD_441E_AD47_B8DADE876F69()
    {
        return PluginBase.Plugin.PluginType.CLICKTODIAL;
    }

    /// <summary>
    /// Returns information about the provider
    /// </summary>
    /// <returns></returns>
    public PluginBase.PluginInfo GetPluginInfo()
    {
        return new PluginBase.PluginInfo
        {
            Name = Language.GetString("Common_Name"),
            Description = Language.GetString("Common_Name"),
            Author = "QuaroLin GmbH",
            Date = "18.04.2023",
            Version = "1.1",
            InterfaceVersion = 1,
            PluginId = "13E5A786-0AA7-4BA6-8F69-F034B3471914",
            Capabilities = 0,
            Icon = GetIcon(),
        };
    }

    /// <summary>
    /// Returns the icon for the plugin
    /// </summary>
    private byte[] GetIcon()
    {
        try
        {
            // The embedded resource name includes the default namespace. Renaming the file or the
            // namespace makes the stream null and the icon absent.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TANSSEventConnector.Resources.icon.png"))
            {
                if (stream == null)
                {
                    return null;
                }

                byte[] ba = new byte[stream.Length];
                stream.Read(ba, 0, ba.Length);

                return ba;
            }
        }
        catch { }

        // Any failure still lets GetPluginInfo succeed, just without an icon.
        return null;
    }
    #endregion interface IPlugin

    #region IPluginConnector

    /// <summary>
    /// Host signaled an incoming call event
    /// </summary>
    public void OnIncomingCall(PluginBase.EventConnectorCallInfo info)
    {
        // Direction 0 marks incoming and 1 outgoing. It is sent as the dir parameter.
        ConnectTANSS(info.CallerNumber, 0);
    }

    /// <summary>
    /// Host signaled an oucomming call event
    /// </summary>
    public void OnOutgoingCall(PluginBase.EventConnectorCallInfo info)
    {
        ConnectTANSS(info.CallerNumber, 1);
    }

    /// <summary>
    /// Host signaled an established call event
    /// </summary>
    public void OnEstablishedCall(PluginBase.EventConnectorCallInfo info)
    {
    }

    /// <summary>
    /// Host signaled an cleared call event
    /// </summary>
    public void OnClearedCall(PluginBase.EventConnectorCallInfo info)
    {
    }

    /// <summary>
    /// Host cancelled ringing on other extensions
    /// </summary>
    public void OnCancelledRinging(PluginBase.EventConnectorCallInfo info)
    {
    }

    /// <summary>
    /// Host signaled an partner presence state changed event
    /// </summary>
    public void OnPresenceStateChanged(PluginBase.EventConnectorPresenceInfo info)
    {
    }

    /// <summary>
    /// Host signaled an my presence state changed event
    /// </summary>
    public void OnMyPresenceStateChanged(PluginBase.EventConnectorPresenceInfo info)
    {
    }

    /// <summary>
    /// Host signaled on start up
    /// </summary>
    public void OnStartUp()
    {
    }

    /// <summary>
    /// Host signaled on shut down
    /// </summary>
    public void OnShutDown()
    {
    }

    /// <summary>
    /// Open Plugin settings
    /// </summary>
    public void OpenSettings(string context)
    {
        this.Log(_moduleName + ": OpenSettings called (" + context + ")");

        // show settings dialog
        var dlg = new TfOptionsDlg(context);
        dlg.ShowDialog();
    }

    /// <summary>
    /// Initialize Plugin settings
    /// </summary>
    public void InitialzeSettings(string context)
    {
    }
    #endregion

    #region misc

    /// <summary>
    /// async void, so the call events return without waiting for the request. Its outcome only ever
    /// reaches the log.
    /// </summary>
    private async void ConnectTANSS(string number, int direction)
    {
        this.Log(_moduleName + ": Mitarbeiter-ID: " + _mitarbeiterID + ", number: " + number + ", direction: " + (direction == 0 ? "incoming" : "outgoing"));

        // No request is sent until an employee ID is configured.
        if (string.IsNullOrEmpty(_mitarbeiterID))
        {
            return;
        }

        // ServicePointManager.SecurityProtocol is process-wide and affects every connection made
        // through it. An empty or unknown value falls back to the system default.
        switch (_tlsVersion)
        {
            case "TLS 1.1":
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11;
                break;
            case "TLS 1.2":
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                break;
            case "TLS 1.0":
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
                break;
            default:
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                break;
        }

        using (HttpClient client = new HttpClient())
        {
            // _tanssUrl is used unescaped as the base, and "?" is appended. A URL that already
            // carries a query string would end up with a second "?".
            try
            {
                // Call REST API (asynchronously)
                var uri = $"{_tanssUrl}?section=estos&sub=in&header=false&maID={Uri.EscapeDataString(_mitarbeiterID)}&nr={Uri.EscapeDataString(FormatPhoneNumber(number))}&dir={Uri.EscapeDataString(Convert.ToString(direction))}";

                this.Log(_moduleName + ": Connect: " + uri);

                // A non-success HTTP status throws here and lands in the catch below.
                var responseContent = await client.GetStringAsync(uri);

                this.Log(_moduleName + ": " + responseContent);
            }
            catch (Exception ex)
            {
                this.Log(_moduleName + ": Error: " + ex.Message);
            }
        }
    }

    private string FormatPhoneNumber(string callerNumber)
    {
        // change number format
        var number = callerNumber;

        try
        {
            PhoneNumber phoneNumber;

            // An empty number throws here and a null one throws on the call. Both are caught
            // below, so the input comes back unchanged.
            if (callerNumber.Substring(0, 1) == "+")
            {
                // A leading "+" is parsed as international. Anything else is read as a German
                // national number.
                phoneNumber = PhoneNumberUtil.GetInstance().Parse(callerNumber, null);
            }
            else
            {
                phoneNumber = PhoneNumberUtil.GetInstance().Parse(callerNumber, "DE");
            }

            // Invalid numbers skip the formatting and are returned as given.
            if (PhoneNumberUtil.GetInstance().IsValidNumber(phoneNumber))
            {
                // Splits the national significant number at the destination code length. For
                // example +49 89 123456 gives NSN "89123456" with length 2, so area is "89" and
                // local is "123456". With length 0 the area is empty and the whole NSN is local.
                var areaCode = PhoneNumberUtil.GetInstance().GetNationalSignificantNumber(phoneNumber).Substring(0, (int)PhoneNumberUtil.GetInstance().GetLengthOfNationalDestinationCode(phoneNumber));
                var localNumber = PhoneNumberUtil.GetInstance().GetNationalSignificantNumber(phoneNumber).Substring((int)PhoneNumberUtil.GetInstance().GetLengthOfNationalDestinationCode(phoneNumber));

                // Replaces C, then A, then N. The digits put in contain no letters, so later steps
                // leave them alone. Any other C, A or N in a typed pattern is replaced as well.
                // For example "+C (0)A N" gives "+49 (0)89 123456".
                number = string.IsNullOrEmpty(_numberFormat) ? Defines.REGISTRY_KEY_NUMBER_FORMAT_DEFAULT : _numberFormat;
                number = number.Replace("C", phoneNumber.CountryCode.ToString());
                number = number.Replace("A", areaCode);
                number = number.Replace("N", localNumber);
            }
        }
        catch (NumberParseException)
        {
            // On a parse failure the raw caller number is still sent.
            this.Log(_moduleName + ": Error parsing number: " + callerNumber);
        }
        catch (Exception ex)
        {
            this.Log(_moduleName + ": Error: " + ex.Message);
        }

        return number;
    }

    #endregion misc
}
