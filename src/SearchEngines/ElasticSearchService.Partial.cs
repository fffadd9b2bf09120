using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elasticsearch.Net;
using Nest;
using Peltafen.Compliance.LdiModule.Search;
using Peltafen.Compliance.LdiModule.Settings;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    internal partial class ElasticSearchService
    {
        private readonly ElasticSeachSettings settings;

        private readonly int tenantId;

        private readonly IElasticClient elasticClient;

        public ElasticSearchService()
        {
        }

        /// <summary>
        /// A service on the search cluster of the given settings. The IGJ lookups go to its
        /// related-items (Corporate) endpoint.
        /// </summary>
        public ElasticSearchService(ElasticSeachSettings settings, int tenantId)
        {
            this.settings = settings;
            this.tenantId = tenantId;

            var endpoint = settings.Corporate;
            var connectionSettings = new ConnectionSettings(new SingleNodeConnectionPool(new Uri(endpoint.GetUrl() + "/")));

            if (!string.IsNullOrEmpty(endpoint.ApiKeyName))
            {
                connectionSettings.ApiKeyAuthentication(endpoint.ApiKeyName, endpoint.ApiKeyValue);
            }

            elasticClient = new ElasticClient(connectionSettings);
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
            throw new NotImplementedException("Elasticsearch searches");
        }

        public Task<SearchSourcesOutput> SearchSourcesForRelatedItemsAsync(SearchSourcesForRelatedItemsInput input)
        {
            throw new NotImplementedException("Elasticsearch searches");
        }
    }
}
