// Stand-in replacement of LitJSON (with this project's fork additions) built on Newtonsoft.Json.
// Not the real LitJSON library: lets Newtonsoft read and write a JsonData as the JSON it holds.

using System;
using Newtonsoft.Json;

namespace LitJson
{
    /// <summary>
    /// Newtonsoft converter for JsonData (members of mapped objects, JsonConvert calls elsewhere).
    /// </summary>
    internal sealed class JsonDataConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(JsonData);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JsonData data = value as JsonData;
            if (data == null)
                writer.WriteNull();
            else
                data.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return JsonData.ReadFrom(reader);
        }
    }
}
