// Stand-in for HubSpot's REST API (api.hubapi.com), serving only what plug-ins 009 and 010 call:
// contacts list with paging, contacts search, account-info details and call creation, from a JSON
// data file: {"portalId": 1, "uiDomain": "app.hubspot.com", "contacts": [{"id": "1", "properties": {...}}]}.
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HubSpot
{
    public class HubSpotServer
    {
        private const string DefaultProperties = "firstname,lastname,email";
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _token;
        private readonly JObject _data;
        private readonly List<JObject> _contacts;

        /// <summary>Calls created through POST /crm/v3/objects/calls, in order.</summary>
        public List<JObject> Calls { get; } = new List<JObject>();

        public HubSpotServer(int port, string token, string dataFile)
        {
            _token = token;
            _data = JObject.Parse(File.ReadAllText(dataFile));
            _contacts = _data["contacts"].Children<JObject>().ToList();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public static void Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("usage: HubSpot.exe <port> <accessToken> <contacts.json>");
                return;
            }
            new HubSpotServer(int.Parse(args[0]), args[1], args[2]).Start();
            Console.WriteLine($"HubSpot stand-in listening on http://127.0.0.1:{args[0]}");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    catch (ObjectDisposedException) { return; }
                    Handle(context);
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop() => _listener.Close();

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            int status = 200;
            JToken body;
            string route = request.HttpMethod + " " + request.Url.AbsolutePath.TrimEnd('/');

            if (request.Headers["Authorization"] != "Bearer " + _token)
            {
                status = 401;
                body = Error("INVALID_AUTHENTICATION", "Authentication credentials not found.");
            }
            else if (route == "GET /crm/v3/objects/contacts")
            {
                body = Page(_contacts, request.QueryString["limit"], request.QueryString["after"], (request.QueryString["properties"] ?? DefaultProperties).Split(','), request.Url);
            }
            else if (route == "POST /crm/v3/objects/contacts/search")
            {
                var search = ReadBody(request);
                string query = (string)search["query"] ?? string.Empty;
                var found = _contacts.Where(c => c["properties"].Children<JProperty>().Any(p => Matches((string)p.Value, query))).ToList();
                var properties = search["properties"]?.ToObject<string[]>() ?? DefaultProperties.Split(',');
                body = Page(found, (string)search["limit"], (string)search["after"], properties, null);
                body["total"] = found.Count;
            }
            else if (route == "GET /account-info/v3/details")
            {
                body = new JObject { ["portalId"] = _data["portalId"], ["uiDomain"] = _data["uiDomain"] };
            }
            else if (route == "POST /crm/v3/objects/calls")
            {
                var call = ReadBody(request);
                lock (Calls)
                {
                    call["id"] = (Calls.Count + 1).ToString();
                    Calls.Add(call);
                }
                Console.WriteLine("call created: " + call.ToString(Formatting.None));
                status = 201;
                body = new JObject { ["id"] = call["id"], ["properties"] = call["properties"], ["archived"] = false };
            }
            else
            {
                status = 404;
                body = Error("OBJECT_NOT_FOUND", "No route for " + route);
            }

            var bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// One page of at most limit contacts (default 10, at most 100) from the offset "after",
        /// with only the requested properties (null where missing). A list page links the next.
        /// </summary>
        private static JObject Page(List<JObject> contacts, string limitText, string afterText, string[] properties, Uri listUrl)
        {
            int limit = Math.Min(int.TryParse(limitText, out int l) && l > 0 ? l : 10, 100);
            int after = int.TryParse(afterText, out int a) ? a : 0;

            var results = new JArray(contacts.Skip(after).Take(limit).Select(c => new JObject
            {
                ["id"] = c["id"],
                ["properties"] = new JObject(properties.Select(p => new JProperty(p, c["properties"][p] ?? JValue.CreateNull()))),
                ["archived"] = false
            }));
            var page = new JObject { ["results"] = results };

            if (after + limit < contacts.Count)
            {
                string next = (after + limit).ToString();
                var paging = new JObject { ["after"] = next };
                if (listUrl != null)
                {
                    var query = System.Web.HttpUtility.ParseQueryString(listUrl.Query);
                    query["after"] = next;
                    paging["link"] = listUrl.GetLeftPart(UriPartial.Path) + "?" + query;
                }
                page["paging"] = new JObject { ["next"] = paging };
            }
            return page;
        }

        /// <summary>
        /// A property matches when it contains the query, ignoring case; phone numbers compare by
        /// their digits alone, so "+49 30 123" matches "+4930123".
        /// </summary>
        private static bool Matches(string value, string query)
        {
            if (string.IsNullOrEmpty(value) || query.Length == 0) return false;
            if (query.All(ch => char.IsDigit(ch) || "+-/() ".IndexOf(ch) >= 0) && value.All(ch => char.IsDigit(ch) || "+-/() ".IndexOf(ch) >= 0))
            {
                string digits = new string(query.Where(char.IsDigit).ToArray());
                return digits.Length > 0 && new string(value.Where(char.IsDigit).ToArray()) == digits;
            }
            return value.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static JObject ReadBody(HttpListenerRequest request)
        {
            using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
            return JObject.Parse(reader.ReadToEnd());
        }

        private static JObject Error(string category, string message) =>
            new JObject { ["status"] = "error", ["message"] = message, ["category"] = category };
    }
}
