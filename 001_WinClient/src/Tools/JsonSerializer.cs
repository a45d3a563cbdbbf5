/*
 * Converts between objects and JSON text with DataContractJsonSerializer, using the simple
 * dictionary format so dictionaries map to plain JSON objects rather than key/value arrays.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;

namespace WinClient.Tools
{
    class JsonSerializer
    {
        public static T Deserialize<T>(string json)
        {
            DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings();
            settings.UseSimpleDictionaryFormat = true;

            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T), settings);
            // The text is encoded as UTF-16 bytes; the serializer detects that encoding from the
            // stream.
            MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(json));
            T val = default(T);

            // Only SerializationException is swallowed, so malformed JSON yields default(T), which
            // is null for reference types, while other exceptions still propagate.
            try
            {
                val = (T)ser.ReadObject(stream);
            }
            catch (SerializationException) { }

            return val;
        }

        public static string Serialize<T>(T obj)
        {
            DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings();
            settings.UseSimpleDictionaryFormat = true;

            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T), settings);
            MemoryStream ms = new MemoryStream();
            ser.WriteObject(ms, obj);
            // Rewind after writing so the reader starts at the first byte; the serializer writes
            // UTF-8, which is the reader's default decoding.
            ms.Seek(0, SeekOrigin.Begin);
            StreamReader sr = new StreamReader(ms);
            return sr.ReadToEnd();
        }
    }
}
