/*
 * Uses NEST Elasticsearch clients for two jobs. BuildQuery picks the person source whose HostType
 * matches the partial-person extension's referenced index and wraps a lazy, paged read of its
 * documents. EvaluateAsync takes one candidate row, searches every List1 source and any source
 * whose type the prefilter lists for documents with that source's id and the row's fieNo, and
 * yields the row extended with source details per hit. Clients are cached per endpoint URL inside
 * the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Collections.Extensions;
using Nest;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.EvaluatorInterfaces;
using Peltafen.Compliance.Evaluators.PersonEvaluator.Inputs;
using Peltafen.Compliance.ExtensionMethods;
using Peltafen.Compliance.LdiModule.Batch;
using Peltafen.Compliance.LdiModule.Settings;
using Peltafen.Compliance.LdiModule;

namespace Peltafen.Compliance.Evaluators.PersonEvaluator
{
    /// <summary>
    /// Reads the candidate people from the person source of a batch control and searches each one,
    /// by document number (fieNo), among the documents of the list sources (sourceId, documentNumber);
    /// every hit is a result row.
    /// </summary>
    public class ElasticPersonEvaluator : IEvaluator
    {
        /// <summary>
        /// Page size for reading people; it also caps each source search in EvaluateAsync, so at
        /// most 100 hits per source are yielded.
        /// </summary>
        private const int PageSize = 100;

        private readonly List<HostSource> sources;

        /// <summary>
        /// Cache of clients keyed by endpoint URL plus a trailing slash, shared by both reads for
        /// the instance's lifetime.
        /// </summary>
        private readonly Dictionary<string, IElasticClient> clients = new Dictionary<string, IElasticClient>();

        public ElasticPersonEvaluator(IEnumerable<HostSource> sources)
        {
            this.sources = sources.ToList();
        }

        /// <summary>
        /// The people of the source the query's referenced index names, all of them or only the
        /// active ones.
        /// </summary>
        public IEvaluatorQuery BuildQuery(IEnumerable<IQueryParamExtention> extentions)
        {
            // First throws InvalidOperationException when no such extension is present or no
            // source has that HostType.
            var people = extentions.OfType<PartialPersonQueryParamExtention>().First();
            var source = sources.First(s => s.HostType == people.ReferencedIndex);
            // Any one active extension with IsActive true limits the read to active people.
            var activeOnly = extentions.OfType<ActivePersonParamExtention>().Any(e => e.IsActive);
            // Nothing is read here; the search runs only when the query's delegate is invoked and
            // enumerated.
            return new EvaluatorQuery(() => ReadPeopleAsync(source.GetSetting(), activeOnly));
        }

        public async IAsyncEnumerable<IDictionary<string, object>> EvaluateAsync(IDictionary<string, ElasticSeachSettings> settings, PreFilter preFilter)
        {
            // When the resulting number is null or empty, nothing is yielded and no search is
            // made.
            var documentNumber = preFilter.Row.GetOrDefault("fieNo").GetRawString();
            if (string.IsNullOrEmpty(documentNumber))
                yield break;
            // List sources are always searched; Lan7 and Hist3 sources only when the prefilter adds them.
            foreach (var source in sources.Where(s => s.Type == SourceType.List1 || preFilter.Sources.Contains(s.Type)))
            {
                // settings must hold an entry for every searched source's HostType; a missing one
                // throws KeyNotFoundException.
                var endpoint = settings[source.HostType].Main;
                // Both matches sit in a bool filter, so a hit must match the source id and the
                // document number, and no relevance scoring is done.
                var response = await GetClient(endpoint).SearchAsync<Dictionary<string, object>>(s => s.Index(endpoint.Index).Size(PageSize)
                    .Query(q => q.Bool(b => b.Filter(
                        f => f.Match(m => m.Field("sourceId").Query(source.Id.ToString())),
                        f => f.Match(m => m.Field("documentNumber").Query(documentNumber))))));
                // An invalid response ends the whole enumeration with a 502 carrying NEST's debug
                // text.
                if (!response.IsValid)
                    throw new StatusCodeException(System.Net.HttpStatusCode.BadGateway, response.DebugInformation);
                foreach (var hit in response.Hits)
                {
                    // Each hit gets its own copy of the prefilter row; the three added keys
                    // overwrite any same-named keys in it.
                    yield return new Dictionary<string, object>(preFilter.Row)
                    {
                        ["source"] = source.Name,
                        ["kindId"] = source.KindId,
                        ["hitId"] = hit.Id
                    };
                }
            }
        }

        private async IAsyncEnumerable<IDictionary<string, object>> ReadPeopleAsync(ElasticSeachSettings setting, bool activeOnly)
        {
            var endpoint = setting.Main;
            // Paging with from and size: from takes 0, 100, 200 and so on.
            for (var from = 0; ; from += PageSize)
            {
                var response = await GetClient(endpoint).SearchAsync<Dictionary<string, object>>(s =>
                {
                    s = s.Index(endpoint.Index).From(from).Size(PageSize);
                    return activeOnly ? s.Query(q => q.Bool(b => b.Filter(f => f.Match(m => m.Field("isActive").Query("true"))))) : s;
                });
                if (!response.IsValid)
                    throw new StatusCodeException(System.Net.HttpStatusCode.BadGateway, response.DebugInformation);
                foreach (var hit in response.Hits)
                {
                    // TryAdd keeps a document's own "id" field when present and otherwise uses the
                    // hit id.
                    var row = new Dictionary<string, object>(hit.Source);
                    row.TryAdd("id", hit.Id);
                    yield return row;
                }
                // A short page ends the read; 250 people take three requests (100, 100, 50), while
                // exactly 200 need a third, empty one.
                if (response.Hits.Count < PageSize)
                    yield break;
            }
        }

        private IElasticClient GetClient(ExternalServiceEndpoint endpoint)
        {
            var url = endpoint.GetUrl() + "/";
            if (!clients.TryGetValue(url, out var client))
                clients[url] = client = endpoint.CreateElasticClient();
            return client;
        }
    }
}
