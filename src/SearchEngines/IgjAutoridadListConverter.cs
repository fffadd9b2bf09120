/*
 * A JSON converter for lists of IgjAutoridad. ReadJson reads the reader through to its end and
 * always returns a new empty list. WriteJson writes the list raw, as JsonConvert serializes it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Peltafen.Compliance.LdiModule.Search;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    internal class IgjAutoridadListConverter : JsonConverter<List<IgjAutoridad>>
    {
        public override bool CanRead => true;

        public override bool CanWrite => true;

        public override List<IgjAutoridad> ReadJson(JsonReader reader, Type objectType, List<IgjAutoridad>? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var propertyName = string.Empty;
            // The loop leaves the reader at the end of the whole input, not at the end of the
            // current value, so nothing after the list can be read with the same reader.
            while (reader.Read())
            {
                if (reader.Value is null) continue;

                if (reader.TokenType == JsonToken.PropertyName)
                    propertyName = (string)reader.Value;

                if (reader.TokenType != JsonToken.Comment) continue;

                switch (propertyName)
                {
                    case "attr_Certificate_URL":

                        break;
                }
            }


            return new List<IgjAutoridad>();
        }

        public override void WriteJson(JsonWriter writer, List<IgjAutoridad>? value, JsonSerializer serializer)
        {
            writer.WriteRawValue(JsonConvert.SerializeObject(value));
        }
    }
}
