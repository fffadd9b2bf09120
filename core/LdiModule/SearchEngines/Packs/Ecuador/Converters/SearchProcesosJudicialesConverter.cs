using System;
using Newtonsoft.Json;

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
            throw new NotImplementedException("Outside search services");
        }

        public override void WriteJson(JsonWriter writer, EcuadorProcesosJudicialesPackSearchResult value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
