using Newtonsoft.Json;

namespace Peltafen.Compliance
{
    /// <summary>
    /// Reads JSON with a given converter. It sits in Peltafen.Compliance, not in Serializations,
    /// so that files importing Newtonsoft.Json still bind JsonConverter.ToObject to it.
    /// </summary>
    public static class JsonConverter
    {
        public static T ToObject<T>(Newtonsoft.Json.JsonConverter converter, string json)
        {
            return JsonConvert.DeserializeObject<T>(json, converter);
        }
    }
}
