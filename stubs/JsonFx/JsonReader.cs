// Stand-in of the JsonFx JSON library: the reader. A plain stand-in written for this project; the
// game only imports the namespace (no call reads JSON yet), so it offers the two plain entry points
// and hands the parsing on to Newtonsoft.Json. Untyped JSON comes back the way JsonFx gives it:
// an object as Dictionary<string, object>, an array as object[], a whole number as int (long when
// it does not fit), any other number as double, then string, bool and null.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    public static class JsonReader
    {
        /// <summary>Reads JSON text into plain values (see the top of this file); null for empty text.</summary>
        public static object Deserialize(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            using (JsonTextReader reader = new JsonTextReader(new StringReader(value)))
            {
                // Dates stay strings, as JsonFx leaves them.
                reader.DateParseHandling = DateParseHandling.None;
                JToken token = JToken.ReadFrom(reader);
                if (reader.Read())
                {
                    throw new JsonReaderException("Text follows the JSON value.");
                }
                return ToPlain(token);
            }
        }

        /// <summary>Reads JSON text into an instance of T; default(T) for empty text.</summary>
        public static T Deserialize<T>(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return default(T);
            }
            if (typeof(T) == typeof(object))
            {
                return (T)Deserialize(value);
            }
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.DateParseHandling = DateParseHandling.None;
            return JsonConvert.DeserializeObject<T>(value, settings);
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dictionary[property.Name] = ToPlain(property.Value);
                    }
                    return dictionary;
                case JTokenType.Array:
                    JArray array = (JArray)token;
                    object[] items = new object[array.Count];
                    for (int i = 0; i < items.Length; ++i)
                    {
                        items[i] = ToPlain(array[i]);
                    }
                    return items;
                case JTokenType.Integer:
                    object number = ((JValue)token).Value;
                    if (number is long)
                    {
                        long whole = (long)number;
                        if (whole >= int.MinValue && whole <= int.MaxValue)
                        {
                            return (int)whole;
                        }
                        return whole;
                    }
                    return number;
                case JTokenType.Float:
                    return ((JValue)token).ToObject<double>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
