// Stand-in replacement of LitJSON (with this project's fork additions) built on Newtonsoft.Json.
// Not the real LitJSON library: JsonMapper's ToObject / ToJson handed to Newtonsoft with LitJSON's mapping
// rules (public fields and properties by their own names, nulls written, enums as numbers, compact text).

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LitJson
{
    public static class JsonMapper
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new LitJsonContractResolver(),
            Converters = new List<JsonConverter> { new JsonDataConverter() },
            Culture = CultureInfo.InvariantCulture,
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Double,
            Formatting = Formatting.None,
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
            DefaultValueHandling = DefaultValueHandling.Include,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            TypeNameHandling = TypeNameHandling.None,
        };

        /// <summary>
        /// Parses JSON text into a JsonData. Empty text gives a JsonData that holds nothing,
        /// the text "null" gives null, text after the first value is ignored (as LitJSON).
        /// </summary>
        public static JsonData ToObject(string json)
        {
            if (json == null)
                throw new ArgumentNullException("json");

            using (StringReader sr = new StringReader(json))
            using (JsonTextReader reader = CreateReader(sr))
            {
                if (!JsonData.ReadSkippingComments(reader))
                    return new JsonData();
                return JsonData.ReadFrom(reader);
            }
        }

        /// <summary>
        /// Maps JSON text onto a new T (public fields and writable properties, by member name).
        /// </summary>
        public static T ToObject<T>(string json)
        {
            if (json == null)
                throw new ArgumentNullException("json");

            using (StringReader sr = new StringReader(json))
            using (JsonTextReader reader = CreateReader(sr))
            {
                JsonSerializer serializer = JsonSerializer.Create(settings);
                return serializer.Deserialize<T>(reader);
            }
        }

        /// <summary>
        /// Compact JSON of an object (public fields and readable properties), a list, a dictionary,
        /// a scalar or a JsonData.
        /// </summary>
        public static string ToJson(object obj)
        {
            JsonData data = obj as JsonData;
            if (data != null)
                return data.ToJson();

            using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (LitJsonTextWriter writer = new LitJsonTextWriter(sw))
                {
                    JsonSerializer serializer = JsonSerializer.Create(settings);
                    serializer.Serialize(writer, obj);
                    writer.Flush();
                }
                return sw.ToString();
            }
        }

        private static JsonTextReader CreateReader(TextReader textReader)
        {
            JsonTextReader reader = new JsonTextReader(textReader);
            reader.DateParseHandling = DateParseHandling.None;
            reader.FloatParseHandling = FloatParseHandling.Double;
            reader.Culture = CultureInfo.InvariantCulture;
            return reader;
        }
    }

    /// <summary>
    /// LitJSON's view of a type: every public instance property (without index parameters) and every
    /// public instance field, under its own name, properties first; Newtonsoft attributes and
    /// ShouldSerialize/Specified conventions are not applied.
    /// </summary>
    internal sealed class LitJsonContractResolver : DefaultContractResolver
    {
        public LitJsonContractResolver()
        {
            IgnoreSerializableAttribute = true;
            IgnoreSerializableInterface = true;
            IgnoreShouldSerializeMembers = true;
            IgnoreIsSpecifiedMembers = true;
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            JsonContract contract = base.CreateContract(objectType);
            if (objectType != typeof(JsonData))
                contract.Converter = null;
            return contract;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            List<JsonProperty> result = new List<JsonProperty>();
            HashSet<string> names = new HashSet<string>(StringComparer.Ordinal);

            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetIndexParameters().Length > 0 || !names.Add(p.Name))
                    continue;

                JsonProperty jp = CreateProperty(p, memberSerialization);
                Reset(jp, p.Name);
                jp.Readable = p.GetGetMethod(true) != null;
                jp.Writable = p.GetSetMethod(true) != null;
                result.Add(jp);
            }

            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!names.Add(f.Name))
                    continue;

                JsonProperty jp = CreateProperty(f, memberSerialization);
                Reset(jp, f.Name);
                jp.Readable = true;
                jp.Writable = !f.IsInitOnly;
                result.Add(jp);
            }

            return result;
        }

        private static void Reset(JsonProperty jp, string name)
        {
            jp.PropertyName = name;
            jp.Ignored = false;
            jp.Converter = null;
            jp.ItemConverter = null;
            jp.ShouldSerialize = null;
            jp.ShouldDeserialize = null;
            jp.GetIsSpecified = null;
            jp.SetIsSpecified = null;
            jp.NullValueHandling = null;
            jp.DefaultValueHandling = null;
            jp.ObjectCreationHandling = null;
            jp.TypeNameHandling = null;
            jp.ItemTypeNameHandling = null;
            jp.IsReference = null;
            jp.ItemIsReference = null;
            jp.Required = Required.Default;
            jp.Order = null;
        }
    }
}
