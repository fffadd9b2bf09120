using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador.Converters
{
    /// <summary>
    /// Reads the gateway's answer ({"Message": ..., "RecordCount": [...]}) into an EcuadorAntecedentesPenalesPackSearchResult.
    /// </summary>
    public class SearchAntecedentesPenalesConverter : JsonConverter<EcuadorAntecedentesPenalesPackSearchResult>
    {
        public override bool CanWrite => false;

        public override EcuadorAntecedentesPenalesPackSearchResult ReadJson(JsonReader reader, Type objectType, EcuadorAntecedentesPenalesPackSearchResult existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var message = JToken.Load(reader).SelectToken("Message");

            // An empty Message is the gateway's "nothing found"; an object is the record found.
            return message is JObject record
                ? record.ToObject<EcuadorAntecedentesPenalesPackSearchResult>().Success().Result<EcuadorAntecedentesPenalesPackSearchResult>()
                : new EcuadorAntecedentesPenalesPackSearchResult();
        }

        public override void WriteJson(JsonWriter writer, EcuadorAntecedentesPenalesPackSearchResult value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
