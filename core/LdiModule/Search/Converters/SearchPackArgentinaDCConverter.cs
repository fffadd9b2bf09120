/*
 * Reads the Pack Argentina DC reply. It loads the whole JSON value into memory and maps it onto an
 * array of records.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.LdiModule.Search.Converters
{
    /// <summary>
    /// Reads the gateway's Pack Argentina DC reply: an array of records.
    /// </summary>
    public class SearchPackArgentinaDCConverter : JsonConverter<PackArgentinaDCDto[]>
    {
        /// <summary>
        /// This converter only reads, so the serializer never calls WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override PackArgentinaDCDto[] ReadJson(JsonReader reader, Type objectType, PackArgentinaDCDto[] existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // An empty JSON array gives an empty array, and a JSON null gives null.
            return JToken.Load(reader).ToObject<PackArgentinaDCDto[]>();
        }

        public override void WriteJson(JsonWriter writer, PackArgentinaDCDto[] value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
