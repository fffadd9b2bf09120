using System;
using System.Text.Json;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.Web.Host
{
    /// <summary>
    /// Writes and reads the JSON objects the module keeps as Newtonsoft JObject (e.g. the document of a hit) as they are.
    /// </summary>
    public class JObjectJsonConverter : System.Text.Json.Serialization.JsonConverter<JObject>
    {
        public override JObject Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            using (var document = JsonDocument.ParseValue(ref reader))
            {
                return JObject.Parse(document.RootElement.GetRawText());
            }
        }

        public override void Write(Utf8JsonWriter writer, JObject value, JsonSerializerOptions options)
        {
            writer.WriteRawValue(value.ToString(Newtonsoft.Json.Formatting.None));
        }
    }
}
