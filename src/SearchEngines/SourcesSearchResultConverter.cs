/*
 * A read-only Newtonsoft converter that turns a source's JSON response into TResult. If the
 * Message token is empty, the result is marked not found for Subject and the source name.
 * Otherwise RecordCount is read, and Message is converted into a Hit only if it is an object;
 * success requires a Hit. Writing throws.
 */
using AutoMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    internal partial class SourcesSearchResultConverter<TResult> : JsonConverter<TResult>, ISourcesSearchResultConverter
                where TResult : ISourcesSearchResult, new()
    {
        public override bool CanRead => true;

        public override bool CanWrite => false;

        protected static int ConvertToInt(JToken token)
        {
            return token.ToString().Trim().ConvertToIntOrDefault();
        }

        protected static string ConvertToString(JToken token)
        {
            return token.ToString().Trim().ConvertToStringOrDefault();
        }

        /// <summary>
        /// Returns null when there is no Source. Returns Source itself if its name matches.
        /// Otherwise returns the first child with that name, or null when no child matches or there
        /// are no children.
        /// </summary>
        protected HostSourceDto FindSource(string name)
        {
            return Source is null
                ? null
                : Source.Name == name
                ? Source
                : Source.Children?.Where(e => e.Name == name).FirstOrDefault();
        }

        /// <summary>
        /// Returns null when the text cannot be parsed. TryParse uses the current culture.
        /// </summary>
        protected static DateTime? TryParseDateTime(string value)
        {
            if (DateTime.TryParse(value, out var date))
            {
                return date;
            }
            else
            {
                return default;
            }
        }

        public override TResult ReadJson(JsonReader reader, Type objectType, TResult existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            TResult result;

            var container = new TResult();
            var document = JToken.Load(reader);
            var hit = document.SelectToken("Message");

            if (string.IsNullOrWhiteSpace(hit.ConvertToStringOrDefault()))
            {
                result = container
                    .NotFoundSubject(Subject, Source.Name)
                    .Result<TResult>();
            }
            else
            {
                // The path resolves to "RecordCount[0].RecordCount", the RecordCount field of the
                // first element of the RecordCount array.
                RecordCount = document.SelectToken($"{nameof(RecordCount)}[0].{nameof(RecordCount)}").ConvertToNumericOrDefault();
                // A Message that holds text rather than an object gives no hit.
                Hit = hit is JObject message ? ConvertToHit(message) : null;

                result = Hit is null
                    ? container
                        .NotFoundSubject(Subject, Source.Name)
                        .Result<TResult>()
                    : container.Success().Result<TResult>();
            }

            return result;
        }

        /// <summary>
        /// Matches CanWrite being false, so the serializer does not use this converter to write.
        /// </summary>
        public override void WriteJson(JsonWriter writer, TResult value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
