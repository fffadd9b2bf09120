/*
 * Reads the Pack Argentina SO reply. It loads the whole JSON value into memory and maps it onto an
 * array of records.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.LdiModule.Search.Converters
{
    /// <summary>
    /// Reads the gateway's Pack Argentina SO reply: an array of records.
    /// </summary>
    public class SearchPackArgentinaSOConverter : JsonConverter<PackArgentinaSODto[]>
    {
        /// <summary>
        /// This converter only reads, so the serializer never calls WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override PackArgentinaSODto[] ReadJson(JsonReader reader, Type objectType, PackArgentinaSODto[] existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // An empty JSON array gives an empty array, and a JSON null gives null.
            return JToken.Load(reader).ToObject<PackArgentinaSODto[]>();
        }

        public override void WriteJson(JsonWriter writer, PackArgentinaSODto[] value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
