/*
 * Reads the tax data reply in two passes over one loaded token. It first maps the taxpayer fields,
 * and then maps the ExtraData node on its own and attaches it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.LdiModule.Search.Converters
{
    /// <summary>
    /// Reads the gateway's tax data reply: the taxpayer's fields, with the further registry data
    /// under ExtraData.
    /// </summary>
    public class PackEcuadorInformacionFiscalConverter : JsonConverter<InformacionFiscalDto>
    {
        /// <summary>
        /// Because of this, the serializer never calls WriteJson; the converter is only used for
        /// reading.
        /// </summary>
        public override bool CanWrite => false;

        public override InformacionFiscalDto ReadJson(JsonReader reader, Type objectType, InformacionFiscalDto existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            // ExtraData has a private setter, so this mapping leaves it empty. A JSON null gives a
            // null result here.
            var informacionFiscal = token.ToObject<InformacionFiscalDto>();

            // If the ExtraData node is missing, null is attached. If the whole result is null,
            // this step is skipped.
            informacionFiscal?.SetExtraData(token[nameof(InformacionFiscalDto.ExtraData)]?.ToObject<InformacionFiscalExtraDataDto>());

            return informacionFiscal;
        }

        public override void WriteJson(JsonWriter writer, InformacionFiscalDto value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
