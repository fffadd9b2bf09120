/*
 * Turns a bulletins reply into a SearchBulletinsOutput by walking every token and remembering the
 * latest property name. Each non-null value read under attr_Certificate_URL is added to
 * CertificateUrls, at any depth and for each element of an array. Status is Found when at least
 * one URL was collected, otherwise NotFound.
 */
using Newtonsoft.Json;
using System;
using Peltafen.Compliance.LdiModule.Search;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    internal class SearchBulletinsOutputConverter : JsonConverter<SearchBulletinsOutput>
    {
        public override bool CanRead => true;

        public override bool CanWrite => true;

        public override SearchBulletinsOutput ReadJson(JsonReader reader, Type objectType, SearchBulletinsOutput? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var output = new SearchBulletinsOutput();
            var propertyName = string.Empty;
            while (reader.Read())
            {
                if (reader.Value is null) continue;

                if (reader.TokenType == JsonToken.PropertyName)
                    propertyName = (string)reader.Value;

                // Example: {"x":[{"attr_Certificate_URL":"a"},{"attr_Certificate_URL":"b"}]} gives
                // two URLs and Found; a null value under that name is skipped by the check above.
                if (reader.TokenType == JsonToken.PropertyName) continue;

                switch (propertyName)
                {
                    case "attr_Certificate_URL":
                        output.CertificateUrls.Add(reader.Value.ToString());
                        break;
                }
            }

            output.Status = output.CertificateUrls.Count > 0 ? BulletinsSearchStatus.Found : BulletinsSearchStatus.NotFound;

            return output;
        }

        public override void WriteJson(JsonWriter writer, SearchBulletinsOutput? value, JsonSerializer serializer)
        {
            writer.WriteRawValue(JsonConvert.SerializeObject(value));
        }
    }
}
