/*
 * Deserializes an HTTP response body into a typed object by streaming it through Newtonsoft's
 * JsonTextReader. The serializer settings are shared across all instances, and the result comes
 * back paired with an empty text field.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace HubSpotPhoneBookConnector
{
    public class JsonHandler
    {
        protected JsonSerializerSettings JsonSerializerSettings { get { return _settings.Value; } }

        private static JsonSerializerSettings CreateSerializerSettings()
        {
            var settings = new JsonSerializerSettings();
            return settings;
        }

        /// <summary>
        /// Thread-safe lazy creation: the settings object is built once, on first use, and then
        /// shared by every JsonHandler.
        /// </summary>
        private static System.Lazy<JsonSerializerSettings> _settings = new System.Lazy<JsonSerializerSettings>(() => CreateSerializerSettings(), true);

        public struct ObjectResponseResult<T>
        {
            public ObjectResponseResult(T responseObject, string responseText)
            {
                this.Object = responseObject;
                this.Text = responseText;
            }

            public T Object { get; }

            public string Text { get; }
        }

        public async Task<ObjectResponseResult<T>> ReadObjectResponseAsync<T>(HttpResponseMessage response)
        {
            try
            {
                using (var responseStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var streamReader = new System.IO.StreamReader(responseStream))
                using (var jsonTextReader = new Newtonsoft.Json.JsonTextReader(streamReader))
                {
                    var serializer = Newtonsoft.Json.JsonSerializer.Create(JsonSerializerSettings);
                    // Reads straight from the response stream, so the body is not first loaded
                    // into a string by this method.
                    var typedBody = serializer.Deserialize<T>(jsonTextReader);
                    return new ObjectResponseResult<T>(typedBody, string.Empty);
                }
            }
            catch (Newtonsoft.Json.JsonException)
            {
                var message = "Could not deserialize the response body stream as " + typeof(T).FullName + ".";
                // A bare throw rethrows the original JsonException with its stack trace.
                // ExecuteRequestAsync catches and logs it.
                throw;
            }
        }
    }
}
