/*
 * Turns an HTTP response body into a typed object by reading the stream directly, without first
 * buffering it as a string.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace HubSpotEventConnector
{
	public class JsonHandler
	{
		/// <summary>
		/// Created once with default settings and reused by every call.
		/// </summary>
		private static readonly JsonSerializer _serializer = JsonSerializer.Create(new JsonSerializerSettings());

		public struct ObjectResponseResult<T>
		{
			public ObjectResponseResult(T responseObject, string responseText)
			{
				Object = responseObject;
				Text = responseText;
			}

			public T Object { get; }

			public string Text { get; }
		}

		/// <summary>
		/// Deserializes straight from the response stream; a JsonException reaches the caller.
		/// </summary>
		public async Task<ObjectResponseResult<T>> ReadObjectResponseAsync<T>(HttpResponseMessage response)
		{
			using var responseStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
			using var streamReader = new StreamReader(responseStream);
			using var jsonTextReader = new JsonTextReader(streamReader);

			// Text is always empty, because the body is never kept as a string. A missing
			// Required.Always property throws a JsonSerializationException.
			return new ObjectResponseResult<T>(_serializer.Deserialize<T>(jsonTextReader), string.Empty);
		}
	}
}
