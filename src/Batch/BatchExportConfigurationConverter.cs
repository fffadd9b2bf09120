/*
 * Converts BatchControlExportConfiguration to and from a JSON object. The object holds SearchType
 * as "List" or "File", Columns as an array with one single-property object per column, and the
 * optional FormatFile and KeyFileStatement strings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Linq;

namespace Peltafen.Compliance.LdiModule.Batch
{
    internal class BatchExportConfigurationConverter : JsonConverter<BatchControlExportConfiguration>
    {
        public override bool CanRead { get => true; }
        public override bool CanWrite { get => true; }

        public override BatchControlExportConfiguration ReadJson(JsonReader reader, Type objectType, BatchControlExportConfiguration existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var json = JObject.Load(reader);
            // Reading restores every value that WriteJson writes.
            var jarray = json["Columns"].Value<JArray>();
            // Columns is required here; FormatFile and KeyFileStatement become null when they are
            // missing.
            var columns = jarray.ToDictionary<string>();
            return new BatchControlExportConfiguration()
            {
                SearchType = json["SearchType"].Value<string>() switch
                {
                    "List" => BatchControlExportSearchType.ListToSearch,
                    "File" => BatchControlExportSearchType.FileToSearch
                },
                Columns = columns,
                FormatFile = json["FormatFile"]?.Value<string>(),
                KeyFileStatement = json["KeyFileStatement"]?.Value<string>()
            };
        }

        /// <summary>
        /// An array token is turned into a dictionary, and its values are joined with ''-'' and
        /// wrapped in '' at both ends. Any other token is read as its string value.
        /// </summary>
        protected static string ConvertToString(JToken token) => (token switch
        {
            JArray jarray => $"''{string.Join("''-''", jarray.ToDictionary<string>().Values)}''",
            var other => other.Value<string>()
        });

        public override void WriteJson(JsonWriter writer, BatchControlExportConfiguration value, JsonSerializer serializer)
        {

            // The SearchType switch has no default arm either, so an enum value other than the two
            // listed throws. Each column pair becomes its own object, so Name=A and Age=B are
            // written as [{"Name":"A"},{"Age":"B"}].
            JObject json = new JObject() {
                { "SearchType", value.SearchType switch {
                    BatchControlExportSearchType.ListToSearch => "List" ,
					BatchControlExportSearchType.FileToSearch => "File",
				}},
                { "Columns", new JArray(value.Columns.Select(p=>new JObject {{ p.Key, p.Value }})) },
                { "FormatFile", value.FormatFile },
                { "KeyFileStatement", value.KeyFileStatement }
            };
            // The built JObject is written through the serializer that was passed in.
            serializer.Serialize(writer, json);
        }

    }
}
