using System;
using Newtonsoft.Json;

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
            throw new NotImplementedException("Outside search services");
        }

        public override void WriteJson(JsonWriter writer, EcuadorAntecedentesPenalesPackSearchResult value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
