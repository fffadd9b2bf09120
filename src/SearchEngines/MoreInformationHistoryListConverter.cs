/*
 * Reads the JSON array of history documents into a list of MoreInformationHistoryDto by loading
 * the token and mapping it with ToObject. A JSON null gives an empty list, so
 * GetMoreInformationHistoryAsync gets a list rather than null. Writing emits the list raw, as
 * JsonConvert serializes it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Peltafen.Compliance.LdiModule.Search;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    internal class MoreInformationHistoryListConverter : JsonConverter<List<MoreInformationHistoryDto>>
    {
        public override bool CanRead => true;

        public override bool CanWrite => true;

        public override List<MoreInformationHistoryDto> ReadJson(JsonReader reader, Type objectType, List<MoreInformationHistoryDto>? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);

            return token.ToObject<List<MoreInformationHistoryDto>>() ?? new List<MoreInformationHistoryDto>();
        }

        public override void WriteJson(JsonWriter writer, List<MoreInformationHistoryDto>? value, JsonSerializer serializer)
        {
            writer.WriteRawValue(JsonConvert.SerializeObject(value));
        }
    }
}
