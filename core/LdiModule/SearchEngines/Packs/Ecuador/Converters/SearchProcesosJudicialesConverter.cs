using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador.Converters
{
    /// <summary>
    /// Reads the gateway's answer ({"Message": ..., "RecordCount": [...]}) into an EcuadorProcesosJudicialesPackSearchResult.
    /// </summary>
    public class SearchProcesosJudicialesConverter : JsonConverter<EcuadorProcesosJudicialesPackSearchResult>
    {
        public override bool CanWrite => false;

        public override EcuadorProcesosJudicialesPackSearchResult ReadJson(JsonReader reader, Type objectType, EcuadorProcesosJudicialesPackSearchResult existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var message = JToken.Load(reader).SelectToken("Message");

            // An empty Message is the gateway's "nothing found"; an object is the record found.
            return message is JObject record
                ? record.ToObject<EcuadorProcesosJudicialesPackSearchResult>().Success().Result<EcuadorProcesosJudicialesPackSearchResult>()
                : new EcuadorProcesosJudicialesPackSearchResult();
        }

        public override void WriteJson(JsonWriter writer, EcuadorProcesosJudicialesPackSearchResult value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
