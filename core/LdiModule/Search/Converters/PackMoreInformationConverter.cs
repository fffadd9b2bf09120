/*
 * Reads the more-information reply. It loads the whole JSON value into memory and maps it onto
 * MoreInformationDto in one step.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.LdiModule.Search.Converters
{
    /// <summary>
    /// Reads the gateway's more-information reply: the detail record of a hit.
    /// </summary>
    public class PackMoreInformationConverter : JsonConverter<MoreInformationDto>
    {
        /// <summary>
        /// This converter only reads, so the serializer never calls WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override MoreInformationDto ReadJson(JsonReader reader, Type objectType, MoreInformationDto existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // A JSON null maps to a null result.
            return JToken.Load(reader).ToObject<MoreInformationDto>();
        }

        public override void WriteJson(JsonWriter writer, MoreInformationDto value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
