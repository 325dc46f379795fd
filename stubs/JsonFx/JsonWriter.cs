// Stand-in of the JsonFx JSON library: the writer. A plain stand-in written for this project; the
// game only imports the namespace (no call writes JSON yet), so it offers the plain entry point and
// hands the writing on to Newtonsoft.Json: compact JSON, public fields and properties.
using Newtonsoft.Json;

namespace JsonFx.Json
{
    public static class JsonWriter
    {
        /// <summary>Writes a value (a dictionary, an array, an object or a primitive) as compact JSON text.</summary>
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, Formatting.None);
        }
    }
}
