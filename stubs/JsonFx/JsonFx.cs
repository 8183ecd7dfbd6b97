// Stand-in for the JsonFx 1.x library (JsonFx.Json): JsonReader and JsonWriter as the Social API client and the game
// call them. It hands the work on to the served Newtonsoft.Json package; public fields and properties are (de)serialized.
using System.IO;
using Newtonsoft.Json;

namespace JsonFx.Json
{
    static class JsonFxSettings
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings {
            DateParseHandling = DateParseHandling.None,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };
    }

    public class JsonReader
    {
        readonly TextReader _reader;

        public JsonReader(TextReader reader) { _reader = reader; }

        public JsonReader(Stream stream) : this(new StreamReader(stream)) { }

        public JsonReader(string json) : this(new StringReader(json)) { }

        public T Deserialize<T>()
        {
            return JsonConvert.DeserializeObject<T>(_reader.ReadToEnd(), JsonFxSettings.Settings);
        }

        public static T Deserialize<T>(string json)
        {
            return new JsonReader(json).Deserialize<T>();
        }
    }

    public class JsonWriter
    {
        readonly TextWriter _writer;

        public JsonWriter(TextWriter writer) { _writer = writer; }

        public void Write(object value)
        {
            _writer.Write(Serialize(value));
        }

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, JsonFxSettings.Settings);
        }
    }
}
