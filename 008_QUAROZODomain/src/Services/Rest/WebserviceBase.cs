using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace QUAROZO.Domain.Services.Rest
{
    /// <summary>
    /// Base class for webservice classes holding common methods or members
    /// </summary>
    public class WebserviceBase
    {
        public string UAProductName { set; get; }
        public string UAProductVersion { set; get; }
        public string UAComment { set; get; }

        /// <summary>
        /// Prepare the http request
        /// </summary>
        /// <param name="client">The http client instance</param>
        /// <param name="request">The http request instance</param>
        /// <param name="urlBuilder">The URI instance</param>
        public void PrepareRequest(HttpClient client, HttpRequestMessage request, StringBuilder urlBuilder)
        {
            // The product name must be a valid header token. Each call appends to the header, so
            // call this once per request message.
            request.Headers.UserAgent.Add(new ProductInfoHeaderValue(UAProductName, UAProductVersion));
            // The single-argument constructor treats the text as a comment, so UAComment must be
            // wrapped in parentheses or a FormatException is thrown.
            request.Headers.UserAgent.Add(new ProductInfoHeaderValue(UAComment));
        }
    }
}
