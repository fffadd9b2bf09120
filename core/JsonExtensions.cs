using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance
{
    public static class JsonExtensions
    {
        /// <summary>
        /// Deserializes a JSON text; null or empty text gives the default value.
        /// </summary>
        public static T FromJsonString<T>(this string json)
        {
            return string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Turns an array of one-property objects, [{"k1": v1}, {"k2": v2}], into a dictionary.
        /// </summary>
        public static Dictionary<string, T> ToDictionary<T>(this JArray array)
        {
            return array.Children<JObject>().SelectMany(o => o.Properties())
                .ToDictionary(p => p.Name, p => p.Value.ToObject<T>());
        }
    }
}
