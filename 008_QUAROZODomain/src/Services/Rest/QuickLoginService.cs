/*
 * Splits a query-style string into three process-wide static values (alias, URL, login code),
 * resolves a quick-login code through the REST web service singleton, and clears those values
 * again. The parse and reset methods share the static properties, while the resolve method takes
 * its URL and code as arguments.
 */
using QUAROZO.Domain.Models.Others;
using QUAROZO.Domain.Models.Rest;
using QUAROZO.Domain.Services.Logging;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace QUAROZO.Domain.Services.Rest;
public class QuickLoginService
{
    static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    public static string Alias { get; set; } = string.Empty;
    public static string Url { get; set; } = string.Empty;
    public static string LoginCode { get; set; } = string.Empty;

    public static void HandleQuickLoginUrl(string urlParameters)
    {
        try
        {
            foreach (string parameter in urlParameters.Split("&"))
            {
                // A value that itself contains "=" is cut at its first "=", so "c=ab=cd" stores
                // "ab"; keys other than a, u and c are ignored.
                var values = parameter.Split("=");
                // A pair without "=" makes values[1] throw, which ends the loop and keeps the
                // values already set.
                switch (values[0])
                {
                    case "a":
                        Alias = values[1];
                        break;
                    case "u":
                        Url = values[1];
                        break;
                    case "c":
                        LoginCode = values[1];
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            // The error is only logged, so callers get no sign that parsing stopped early.
            log.Error($"Error processing URL parameter", ex);
        }
    }

    public static async Task<QuickLoginResult> GetQuickLoginRefreshTokenAsync(string url, string loginCode)
    {
        // The call is cancelled when the application shuts down.
        QuickLoginResult quickLoginResult = await RESTWebservice.Instance().ResolveQuickLoginCodeAsync(url, loginCode, ApplicationBaseX.Instance().ApplicationShutdowncancellationToken);
        return quickLoginResult;
    }

    public static void Reset()
    {
        Alias = string.Empty;
        Url = string.Empty;
        LoginCode = string.Empty;
    }
}
