// Stand-in replacement of LitJSON (with this project's fork additions) built on Newtonsoft.Json.
// Not the real LitJSON library: only the members the player core calls. Reading and writing of the
// JSON text are done by Newtonsoft.Json (JsonTextReader / JsonTextWriter).

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;

namespace LitJson
{
    /// <summary>
    /// A JSON value: an object (keys keep their insertion order), an array, a string, a number or a boolean.
    /// A JsonData made with <c>new JsonData()</c> holds nothing (JsonType.None) until it is used as an
    /// object (string indexer, ContainsKey, Keys, Add(string, JsonData)) or as an array (Add(object)).
    /// </summary>
    [JsonConverter(typeof(JsonDataConverter))]
    public class JsonData
    {
        private JsonType type;
        private OrderedDictionary<string, JsonData> instObject;
        private List<JsonData> instArray;
        private string instString;
        private int instInt;
        private long instLong;
        private uint instUint;
        private double instDouble;
        private bool instBoolean;

        #region Constructors

        public JsonData()
        {
        }

        private JsonData(bool boolean)
        {
            type = JsonType.Boolean;
            instBoolean = boolean;
        }

        private JsonData(double number)
        {
            type = JsonType.Double;
            instDouble = number;
        }

        private JsonData(int number)
        {
            type = JsonType.Int;
            instInt = number;
        }

        private JsonData(long number)
        {
            type = JsonType.Long;
            instLong = number;
        }

        private JsonData(uint number)
        {
            type = JsonType.Uint;
            instUint = number;
        }

        private JsonData(string str)
        {
            type = JsonType.String;
            instString = str;
        }

        #endregion

        #region Type queries

        public bool IsObject
        {
            get { return type == JsonType.Object; }
        }

        public bool IsArray
        {
            get { return type == JsonType.Array; }
        }

        public bool IsString
        {
            get { return type == JsonType.String; }
        }

        public bool IsInt
        {
            get { return type == JsonType.Int; }
        }

        public bool IsUint
        {
            get { return type == JsonType.Uint; }
        }

        public bool IsLong
        {
            get { return type == JsonType.Long; }
        }

        public bool IsDouble
        {
            get { return type == JsonType.Double; }
        }

        public bool IsBoolean
        {
            get { return type == JsonType.Boolean; }
        }

        public JsonType GetJsonType()
        {
            return type;
        }

        #endregion

        #region Fork accessors (AsXxx)

        /// <summary>The held Int.</summary>
        public int AsInt
        {
            get
            {
                if (type != JsonType.Int)
                    throw new InvalidCastException("Instance of JsonData doesn't hold an int");
                return instInt;
            }
        }

        /// <summary>The held Uint, or an Int/Long that lies in the uint range.</summary>
        public uint AsUint
        {
            get
            {
                switch (type)
                {
                    case JsonType.Uint:
                        return instUint;
                    case JsonType.Int:
                        if (instInt >= 0)
                            return (uint)instInt;
                        break;
                    case JsonType.Long:
                        if (instLong >= 0 && instLong <= uint.MaxValue)
                            return (uint)instLong;
                        break;
                }
                throw new InvalidCastException("Instance of JsonData doesn't hold a uint");
            }
        }

        /// <summary>The held Long, Int or Uint as a long.</summary>
        public long AsLong
        {
            get
            {
                switch (type)
                {
                    case JsonType.Long:
                        return instLong;
                    case JsonType.Int:
                        return instInt;
                    case JsonType.Uint:
                        return instUint;
                }
                throw new InvalidCastException("Instance of JsonData doesn't hold a long");
            }
        }

        /// <summary>The held Double, or any held integer as a double.</summary>
        public double AsDouble
        {
            get
            {
                switch (type)
                {
                    case JsonType.Double:
                        return instDouble;
                    case JsonType.Int:
                        return instInt;
                    case JsonType.Long:
                        return instLong;
                    case JsonType.Uint:
                        return instUint;
                }
                throw new InvalidCastException("Instance of JsonData doesn't hold a double");
            }
        }

        /// <summary>The held Boolean.</summary>
        public bool AsBool
        {
            get
            {
                if (type != JsonType.Boolean)
                    throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
                return instBoolean;
            }
        }

        /// <summary>The held String.</summary>
        public string AsString
        {
            get
            {
                if (type != JsonType.String)
                    throw new InvalidCastException("Instance of JsonData doesn't hold a string");
                return instString;
            }
        }

        /// <summary>
        /// The members of an object (null when this JsonData is not an object). Keys keep insertion order.
        /// </summary>
        public IDictionary<string, JsonData> Inst_object
        {
            get { return instObject; }
        }

        #endregion

        #region Object and array access

        /// <summary>
        /// Number of members of an object or items of an array.
        /// </summary>
        public int Count
        {
            get
            {
                if (type == JsonType.Array)
                    return instArray.Count;
                if (type == JsonType.Object)
                    return instObject.Count;
                throw new InvalidOperationException("The JsonData instance has to be initialized first");
            }
        }

        /// <summary>
        /// Keys of an object, in insertion order (a None value becomes an empty object).
        /// </summary>
        public ICollection<string> Keys
        {
            get { return EnsureDictionary().Keys; }
        }

        public JsonData this[string propName]
        {
            get
            {
                return EnsureDictionary()[propName];
            }
            set
            {
                EnsureDictionary()[propName] = value;
            }
        }

        /// <summary>
        /// Item of an array, or the value of the index-th member of an object.
        /// </summary>
        public JsonData this[int index]
        {
            get
            {
                if (type == JsonType.Array)
                    return instArray[index];
                if (type == JsonType.Object)
                    return instObject.GetAt(index).Value;
                throw new InvalidOperationException("The JsonData instance has to be initialized first");
            }
        }

        public bool ContainsKey(string key)
        {
            return EnsureDictionary().ContainsKey(key);
        }

        /// <summary>
        /// (fork) Adds a member; the value becomes an object. Throws ArgumentException when the key exists.
        /// </summary>
        public void Add(string key, JsonData value)
        {
            EnsureDictionary().Add(key, value);
        }

        /// <summary>
        /// Appends an item (a JsonData, null, or a string/int/long/uint/double/bool wrapped in a JsonData);
        /// the value becomes an array. Returns the index of the new item.
        /// </summary>
        public int Add(object value)
        {
            List<JsonData> list = EnsureList();
            list.Add(ToJsonData(value));
            return list.Count - 1;
        }

        private OrderedDictionary<string, JsonData> EnsureDictionary()
        {
            if (type == JsonType.Object)
                return instObject;
            if (type != JsonType.None)
                throw new InvalidOperationException("Instance of JsonData is not a dictionary");

            type = JsonType.Object;
            instObject = new OrderedDictionary<string, JsonData>();
            return instObject;
        }

        private List<JsonData> EnsureList()
        {
            if (type == JsonType.Array)
                return instArray;
            if (type != JsonType.None)
                throw new InvalidOperationException("Instance of JsonData is not a list");

            type = JsonType.Array;
            instArray = new List<JsonData>();
            return instArray;
        }

        private static JsonData ToJsonData(object obj)
        {
            if (obj == null)
                return null;
            if (obj is JsonData)
                return (JsonData)obj;
            if (obj is bool)
                return new JsonData((bool)obj);
            if (obj is double)
                return new JsonData((double)obj);
            if (obj is int)
                return new JsonData((int)obj);
            if (obj is long)
                return new JsonData((long)obj);
            if (obj is uint)
                return new JsonData((uint)obj);
            if (obj is string)
                return new JsonData((string)obj);
            throw new ArgumentException("Unable to wrap the given object with JsonData");
        }

        #endregion

        #region Implicit conversions

        public static implicit operator JsonData(bool data)
        {
            return new JsonData(data);
        }

        public static implicit operator JsonData(double data)
        {
            return new JsonData(data);
        }

        public static implicit operator JsonData(int data)
        {
            return new JsonData(data);
        }

        public static implicit operator JsonData(long data)
        {
            return new JsonData(data);
        }

        public static implicit operator JsonData(uint data)
        {
            return new JsonData(data);
        }

        public static implicit operator JsonData(string data)
        {
            return new JsonData(data);
        }

        #endregion

        #region Explicit conversions

        public static explicit operator bool(JsonData data)
        {
            if (data.type != JsonType.Boolean)
                throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
            return data.instBoolean;
        }

        public static explicit operator double(JsonData data)
        {
            if (data.type != JsonType.Double)
                throw new InvalidCastException("Instance of JsonData doesn't hold a double");
            return data.instDouble;
        }

        /// <summary>(fork) A Double, Int, Long or Uint as a float.</summary>
        public static explicit operator float(JsonData data)
        {
            switch (data.type)
            {
                case JsonType.Double:
                    return (float)data.instDouble;
                case JsonType.Int:
                    return data.instInt;
                case JsonType.Long:
                    return data.instLong;
                case JsonType.Uint:
                    return data.instUint;
            }
            throw new InvalidCastException("Instance of JsonData doesn't hold a float");
        }

        public static explicit operator int(JsonData data)
        {
            if (data.type != JsonType.Int)
                throw new InvalidCastException("Instance of JsonData doesn't hold an int");
            return data.instInt;
        }

        public static explicit operator string(JsonData data)
        {
            if (data.type != JsonType.String)
                throw new InvalidCastException("Instance of JsonData doesn't hold a string");
            return data.instString;
        }

        #endregion

        #region Text

        /// <summary>
        /// Compact JSON as LitJSON writes it. A JsonData that holds nothing gives an empty string.
        /// </summary>
        public string ToJson()
        {
            if (type == JsonType.None)
                return string.Empty;

            using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (LitJsonTextWriter writer = new LitJsonTextWriter(sw))
                {
                    WriteTo(writer);
                    writer.Flush();
                }
                return sw.ToString();
            }
        }

        /// <summary>
        /// A scalar gives its text (a boolean "True"/"False"), an object "JsonData object",
        /// an array "JsonData array".
        /// </summary>
        public override string ToString()
        {
            switch (type)
            {
                case JsonType.Array:
                    return "JsonData array";
                case JsonType.Boolean:
                    return instBoolean.ToString();
                case JsonType.Double:
                    // Formats with the invariant culture, so the decimal separator is always a
                    // dot; LitJSON itself formats the double with the current culture.
                    return instDouble.ToString(CultureInfo.InvariantCulture);
                case JsonType.Int:
                    return instInt.ToString(CultureInfo.InvariantCulture);
                case JsonType.Long:
                    return instLong.ToString(CultureInfo.InvariantCulture);
                case JsonType.Uint:
                    return instUint.ToString(CultureInfo.InvariantCulture);
                case JsonType.Object:
                    return "JsonData object";
                case JsonType.String:
                    return instString;
            }
            return "Uninitialized JsonData";
        }

        /// <summary>
        /// Writes this value with a Newtonsoft writer (a nested value that holds nothing is written as null).
        /// </summary>
        internal void WriteTo(JsonWriter writer)
        {
            switch (type)
            {
                case JsonType.Object:
                    writer.WriteStartObject();
                    foreach (KeyValuePair<string, JsonData> entry in instObject)
                    {
                        writer.WritePropertyName(entry.Key);
                        WriteValue(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case JsonType.Array:
                    writer.WriteStartArray();
                    foreach (JsonData item in instArray)
                    {
                        WriteValue(writer, item);
                    }
                    writer.WriteEndArray();
                    break;
                case JsonType.String:
                    writer.WriteValue(instString);
                    break;
                case JsonType.Int:
                    writer.WriteValue(instInt);
                    break;
                case JsonType.Long:
                    writer.WriteValue(instLong);
                    break;
                case JsonType.Uint:
                    writer.WriteValue(instUint);
                    break;
                case JsonType.Double:
                    writer.WriteValue(instDouble);
                    break;
                case JsonType.Boolean:
                    writer.WriteValue(instBoolean);
                    break;
                default:
                    writer.WriteNull();
                    break;
            }
        }

        private static void WriteValue(JsonWriter writer, JsonData value)
        {
            if (value == null)
                writer.WriteNull();
            else
                value.WriteTo(writer);
        }

        /// <summary>
        /// Builds a JsonData from the value at the reader's current token (null for a JSON null).
        /// Integers that fit an int become Int, other integers Long (beyond long: Double); reals become Double.
        /// </summary>
        internal static JsonData ReadFrom(JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return null;
                case JsonToken.Comment:
                    if (!ReadSkippingComments(reader))
                        throw new JsonReaderException("Unexpected end of JSON text");
                    return ReadFrom(reader);
                case JsonToken.StartObject:
                {
                    JsonData data = new JsonData();
                    OrderedDictionary<string, JsonData> members = data.EnsureDictionary();
                    while (true)
                    {
                        if (!ReadSkippingComments(reader))
                            throw new JsonReaderException("Unexpected end of JSON text inside an object");
                        if (reader.TokenType == JsonToken.EndObject)
                            break;
                        if (reader.TokenType != JsonToken.PropertyName)
                            throw new JsonReaderException("Unexpected token " + reader.TokenType + " inside an object");
                        string key = (string)reader.Value;
                        if (!ReadSkippingComments(reader))
                            throw new JsonReaderException("Unexpected end of JSON text inside an object");
                        members[key] = ReadFrom(reader);
                    }
                    return data;
                }
                case JsonToken.StartArray:
                {
                    JsonData data = new JsonData();
                    List<JsonData> items = data.EnsureList();
                    while (true)
                    {
                        if (!ReadSkippingComments(reader))
                            throw new JsonReaderException("Unexpected end of JSON text inside an array");
                        if (reader.TokenType == JsonToken.EndArray)
                            break;
                        items.Add(ReadFrom(reader));
                    }
                    return data;
                }
                case JsonToken.Integer:
                {
                    object value = reader.Value;
                    if (value is int)
                        return new JsonData((int)value);
                    if (value is long)
                    {
                        long l = (long)value;
                        if (l >= int.MinValue && l <= int.MaxValue)
                            return new JsonData((int)l);
                        return new JsonData(l);
                    }
                    if (value is BigInteger)
                        return new JsonData(double.Parse(((BigInteger)value).ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
                    return new JsonData(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                }
                case JsonToken.Float:
                    return new JsonData(Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture));
                case JsonToken.String:
                    return new JsonData((string)reader.Value);
                case JsonToken.Boolean:
                    return new JsonData((bool)reader.Value);
                // A Date token gives the parsed value re-formatted in round-trip "o" form, which
                // need not match the source text; LitJSON itself keeps such a JSON string exactly
                // as written.
                case JsonToken.Date:
                    if (reader.Value is DateTimeOffset)
                        return new JsonData(((DateTimeOffset)reader.Value).ToString("o", CultureInfo.InvariantCulture));
                    return new JsonData(((DateTime)reader.Value).ToString("o", CultureInfo.InvariantCulture));
                case JsonToken.Bytes:
                    return new JsonData(Convert.ToBase64String((byte[])reader.Value));
            }
            throw new JsonReaderException("Unexpected token " + reader.TokenType + " when reading a JSON value");
        }

        internal static bool ReadSkippingComments(JsonReader reader)
        {
            do
            {
                if (!reader.Read())
                    return false;
            }
            while (reader.TokenType == JsonToken.Comment);
            return true;
        }

        #endregion
    }
}
