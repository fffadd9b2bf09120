/*
 * Thin wrappers over Newtonsoft's JsonConvert that use its default settings and no custom
 * converters.
 */
using Newtonsoft.Json;

namespace Peltafen.Compliance.Serializations
{
    public static class SerializerUtils
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
