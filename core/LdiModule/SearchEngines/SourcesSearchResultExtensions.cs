/*
 * Turns a source's JSON answer into a typed search result, applying the two Ecuador pack
 * converters while deserializing.
 */
using Newtonsoft.Json;
using Peltafen.Compliance.LdiModule;
using Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador.Converters;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    public static class SourcesSearchResultExtensions
    {
        /// <summary>
        /// Reads a source's answer into a result for the given terms and source.
        /// </summary>
        public static TResult ParseJsonAsSourcesSearchResult<TResult>(this string json, object terms, HostSourceDto source)
            where TResult : ISourcesSearchResult, new()
        {
            var result = JsonConvert.DeserializeObject<TResult>(json, new SearchAntecedentesPenalesConverter(), new SearchProcesosJudicialesConverter());

            // A SourcesSearchResult already marked Found is returned unchanged. Anything else is
            // stamped as not found with the terms and the source's name, and that name is null
            // when source is null.
            return result is SourcesSearchResult { Found: true }
                ? result
                : result.NotFoundSubject(terms, source?.Name).Result<TResult>();
        }
    }
}
