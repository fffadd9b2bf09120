/*
 * Runs name, document-number and source searches on an Elasticsearch cluster through NEST, with
 * one client per endpoint of the settings. SearchHits builds every query: name and number must
 * match, source ids only filter. Checked turns any failed response into a UserFriendlyException.
 * The public methods work synchronously and hand back completed tasks. PageSize caps how many hits
 * each query returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.UI;
using Nest;
using Newtonsoft.Json.Linq;
using Peltafen.Compliance.Configurations;
using Peltafen.Compliance.LdiModule.Search;
using Peltafen.Compliance.LdiModule.Settings;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    internal partial class ElasticSearchService
    {
        private readonly ElasticSeachSettings settings;

        private readonly int tenantId;

        /// <summary>
        /// Client for the Corporate endpoint; mainClient below is for the Main endpoint. Both are
        /// built once, in the constructor, and reused for every search.
        /// </summary>
        private readonly IElasticClient elasticClient;

        private readonly IElasticClient mainClient;

        /// <summary>
        /// A service on the search cluster of the given settings. The IGJ lookups and the related
        /// items go to its related-items (Corporate) endpoint, the other searches to its Main one.
        /// </summary>
        public ElasticSearchService(ElasticSeachSettings settings, int tenantId)
        {
            this.settings = settings;
            this.tenantId = tenantId;

            elasticClient = settings.Corporate.CreateElasticClient();
            mainClient = settings.Main.CreateElasticClient();
        }

        private static TResponse Checked<TResponse>(TResponse response) where TResponse : IResponse
        {
            // IsValid is false both when the server answers with an error and when the request
            // fails in transport. The detail shows the server's reason first, then the exception
            // message, and is null when neither exists.
            if (!response.IsValid)
                throw new UserFriendlyException("The search cluster did not answer the search.",
                    response.ServerError?.Error?.Reason ?? response.OriginalException?.Message);

            return response;
        }

        /// <summary>
        /// The documents of the index that match the terms: the name (in every field when the
        /// tenant searches with all fields), the document number and the sources.
        /// </summary>
        private List<Hit> SearchHits(IElasticClient client, string index, SourcesSearchTerms terms, int size, out long total)
        {
            var must = new List<QueryContainer>();

            // Operator And means every word of the name must occur, so "Ana Ruiz" matches only
            // documents holding both words. With UseAllFields the words may be in any field.
            if (!string.IsNullOrWhiteSpace(terms.Name))
                must.Add(settings.UseAllFields
                    ? new MultiMatchQuery { Query = terms.Name, Fields = "*", Operator = Operator.And }
                    : new MatchQuery { Field = "name", Query = terms.Name, Operator = Operator.And });

            // A term query is not analyzed, so the number must equal the indexed value exactly.
            if (!string.IsNullOrWhiteSpace(terms.DocumentNumber))
                must.Add(new TermQuery { Field = "documentNumber", Value = terms.DocumentNumber });

            // Source ids are a filter clause: they narrow the hits without changing their score. A
            // null list applies no restriction at all.
            var filter = terms.SourceIds == null
                ? Array.Empty<QueryContainer>()
                : new QueryContainer[] { new TermsQuery { Field = "sourceId", Terms = terms.SourceIds } };

            // When neither a name nor a number is given, the must list is empty and the query
            // matches every document, limited only by the source filter.
            var response = Checked(client.Search<Dictionary<string, object>>(s => s
                .Index(index)
                .Query(q => q.Bool(b => b.Must(must.ToArray()).Filter(filter)))
                .Size(size)));

            // Total counts every matching document in the index, so it can be larger than the
            // number of hits returned for this page.
            total = response.Total;

            // SourceId is the document's "sourceId" field as text, or null when the document has
            // none. Doc holds the whole stored document.
            return response.Hits
                .Select(h => new Hit { SourceId = h.Source.GetValueOrDefault("sourceId")?.ToString(), Doc = JObject.FromObject(h.Source) })
                .ToList();
        }

        public Task<IgjAutoridad> FindOneAutoridadDelDocumentoAsync(string numeroDocumento, string tipoDocumento)
        {
            return Task.FromResult(FindOneAutoridadDelDocumento(numeroDocumento, tipoDocumento));
        }

        /// <summary>
        /// The authorities (persons) of the company with the given correlative number.
        /// </summary>
        public Task<List<IgjAutoridad>> GetCorporateMeshPersonasAsync(string numeroCorrelativo)
        {
            return Task.FromResult(GetAutoridadesPorNumeroCorrelativo(numeroCorrelativo));
        }

        /// <summary>
        /// The companies in which the holder of the given document is an authority.
        /// </summary>
        public Task<List<IgjSociedad>> GetCorporateMeshSociedadesAsync(string numeroDocumento, string tipoDocumento)
        {
            // Distinct keeps one entry for each company even when the holder appears several times
            // in it. With no companies the company lookup is skipped and an empty list comes back.
            var numerosCorrelativos = GetAutoridadesDelDocumentoAgrupandoNumeroCorrelativo(numeroDocumento, tipoDocumento)
                .Select(a => a.NumeroCorrelativo)
                .Distinct()
                .ToArray();

            return Task.FromResult(numerosCorrelativos.Length == 0
                ? new List<IgjSociedad>()
                : GetSociedadesPorNumeroCorrelativo(numerosCorrelativos));
        }

        public Task<SearchSourcesOutput> SearchSourcesAsync(SearchSourcesInput input)
        {
            var terms = new SourcesSearchTerms { Name = input.FullName, DocumentNumber = input.DocumentNumber };

            var hits = SearchHits(mainClient, settings.Main.Index, terms, PageSize(input.MaxResultCount), out var total);

            return Task.FromResult(new SearchSourcesOutput { Hits = hits, TotalCount = total });
        }

        /// <summary>
        /// Searches each related item (relative or company) by name in the related-items index.
        /// </summary>
        public Task<SearchSourcesOutput> SearchSourcesForRelatedItemsAsync(SearchSourcesForRelatedItemsInput input)
        {
            var output = new SearchSourcesOutput { Hits = new List<Hit>() };

            // A null list counts as no items. Blank names are dropped because they would produce a
            // match-everything query.
            foreach (var name in (input.RelatedItems ?? Array.Empty<string>()).Where(n => !string.IsNullOrWhiteSpace(n)))
            {
                output.Hits.AddRange(SearchHits(elasticClient, settings.Corporate.Index, new SourcesSearchTerms { Name = name },
                    PageSize(input.MaxResultCount), out var total));
                // Each name runs its own query with its own page, so three names with a page size
                // of 20 can give up to 60 hits. The totals are added together, so a document
                // matching two names is counted twice.
                output.TotalCount += total;
            }

            return Task.FromResult(output);
        }

        private static int PageSize(int maxResultCount)
        {
            // A count of zero or less gives 20 hits. Any positive count is kept but never goes
            // above MAX_PAGE_SIZE, so a count of 5 gives 5.
            return maxResultCount > 0 ? Math.Min(maxResultCount, ElasticSearchPagination.MAX_PAGE_SIZE) : 20;
        }
    }
}
