/*
 * Reads a GetFechaNovedadResponse by loading the current token and mapping it with ToObject, which
 * does not use the serializer passed in. WriteJson emits the value raw, as JsonConvert serializes
 * it.
 */
using Newtonsoft.Json;
using System;
using Peltafen.Compliance.LdiModule.Api;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    internal class FechaNovedadResultConverter : JsonConverter<GetFechaNovedadResponse>
    {
        public override bool CanRead => true;

        public override bool CanWrite => true;

        public override GetFechaNovedadResponse ReadJson(JsonReader reader, Type objectType, GetFechaNovedadResponse? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return Newtonsoft.Json.Linq.JToken.Load(reader).ToObject<GetFechaNovedadResponse>();
        }

        public override void WriteJson(JsonWriter writer, GetFechaNovedadResponse value, JsonSerializer serializer)
        {
            writer.WriteRawValue(JsonConvert.SerializeObject(value));
        }
    }
}
