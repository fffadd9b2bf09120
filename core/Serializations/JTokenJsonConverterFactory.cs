/*
 * Lets System.Text.Json read and write Newtonsoft JTokens. The factory claims JToken and every
 * subtype, and builds a closed TokenConverter for the requested type.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.Serializations
{
    /// <summary>
    /// Reads and writes Newtonsoft JSON tokens (such as a hit's document) as plain JSON in the API's System.Text.Json.
    /// </summary>
    public class JTokenJsonConverterFactory : JsonConverterFactory
    {
        public override bool CanConvert(Type typeToConvert) => typeof(JToken).IsAssignableFrom(typeToConvert);

        public override System.Text.Json.Serialization.JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options) =>
            (System.Text.Json.Serialization.JsonConverter)Activator.CreateInstance(typeof(TokenConverter<>).MakeGenericType(typeToConvert));

        private class TokenConverter<T> : JsonConverter<T> where T : JToken
        {
            public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                // The whole current value is parsed and its raw text handed to JToken.Parse. The
                // cast throws when the parsed token is not the requested subtype, such as an array
                // read into a JObject.
                using var document = JsonDocument.ParseValue(ref reader);
                return (T)JToken.Parse(document.RootElement.GetRawText());
            }

            /// <summary>
            /// Writes the token compactly as raw JSON, ignoring the options' formatting.
            /// </summary>
            public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options) =>
                writer.WriteRawValue(value.ToString(Newtonsoft.Json.Formatting.None));
        }
    }
}
