using System;
using Peltafen.Compliance.LdiModule;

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
            throw new NotImplementedException("Outside search services");
        }
    }
}
