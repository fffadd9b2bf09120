/*
 * Queries the search indexes for compliance data: the newest fechaNovedad of an index, the history
 * of a group, the IGJ authorities and companies linked to a document or correlative number, and a
 * generic search whose first hit becomes an ISourcesSearchResult. Most lookups send a NEST query
 * and take the sources of the hits. Where a converter is involved, they serialize those sources
 * back to JSON in the shape that converter reads. The methods finish synchronously, and those
 * typed as Task wrap their result with Task.FromResult. GetMoreInformationHistoryAsync and Search
 * raise the preparation, gateway and process stopwatch events in that order.
 */
using Nest;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Peltafen.Compliance.Configurations;
using Peltafen.Compliance.Diagnostics;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.LdiModule.Api;
using Peltafen.Compliance.LdiModule.Search;
using Peltafen.Compliance.LdiModule.Search.Converters;
using Peltafen.Compliance.Serializations;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    internal partial class ElasticSearchService
    {
        #region --- Events ---

        /// <summary>
        /// Evento de preparacion.
        /// </summary>
        public event StopwatchEventHandler PreparationDuration;

        /// <summary>
        /// Evento de comunicacion con la fuente.
        /// </summary> 
        public event StopwatchEventHandler GatewayDuration;

        /// <summary>
        /// Evento de procesamiento.
        /// </summary>        
        public event StopwatchEventHandler ProcessDuration;

        #endregion

        #region --- Fecha de novedad ---

        /// <summary>
        /// The date of the latest change (field fechaNovedad) of the documents of the index, by
        /// default the main one of the settings.
        /// </summary>
        public Task<GetFechaNovedadResponse> GetFechaNovedadAsync(string indexName = "")
        {
            // Only documents that have fechaNovedad count, sorted newest first with a single hit,
            // so the first hit holds the latest date; an empty indexName falls back to
            // settings.Main.Index.
            var results = Checked(mainClient.Search<Dictionary<string, object>>(s => s
                .Index(string.IsNullOrEmpty(indexName) ? settings.Main.Index : indexName)
                .Query(q => q.Exists(e => e.Field("fechaNovedad")))
                .Sort(ssd => ssd.Descending("fechaNovedad"))
                .Size(1)));

            var fechaNovedad = results.Hits.Select(h => h.Source["fechaNovedad"]).FirstOrDefault();

            // The date is wrapped in a status envelope: 200 with resultado.fechaEvaluada when a
            // date was found, 404 with an error description when no document has one.
            // FechaNovedadResultConverter then reads that JSON into the response.
            var json = fechaNovedad == null
                ? JsonConvert.SerializeObject(new { estado = 404, error = new { descripcion = "No se encontraron datos de FECHA NOVEDAD" } })
                : JsonConvert.SerializeObject(new { estado = 200, resultado = new { fechaEvaluada = fechaNovedad } });

            return Task.FromResult(JsonConverter.ToObject<GetFechaNovedadResponse>(new FechaNovedadResultConverter(), json));
        }
        #endregion

        #region --- acceso a servicio de más información ---
        public Task<List<MoreInformationHistoryDto>> GetMoreInformationHistoryAsync(string groupId)
        {
            var errors = new ErrorCollection();

            var preparationDuration = Stopwatch.StartNew();

            // The preparation stopwatch is stopped at once, so its event reports close to zero.
            OnPreparationDuration(preparationDuration);

            var stopwatchGateway = Stopwatch.StartNew();

            // The history of a group: the documents of the main index that carry its grupoId.
            var results = Checked(mainClient.Search<Dictionary<string, object>>(s => s
                .Index(settings.Main.Index)
                .Query(q => q.Term(t => t.Field("grupoId").Value(groupId)))
                .Sort(ssd => ssd.Descending("fechaNovedad"))
                .Size(ElasticSearchPagination.MAX_PAGE_SIZE)));

            if (errors.Any())
                throw new ValidationErrorException(errors);

            OnGatewayDuration(stopwatchGateway);

            var stopwatchProcess = Stopwatch.StartNew();

            // The hit sources are serialized back to a JSON array so
            // MoreInformationHistoryListConverter can read them. The grupoId term match is exact,
            // not analyzed, and the list holds at most MAX_PAGE_SIZE entries, newest fechaNovedad
            // first.
            var moreInformationHistory = JsonConverter.ToObject<List<MoreInformationHistoryDto>>(
                converter: new MoreInformationHistoryListConverter(),
                json: JsonConvert.SerializeObject(results.Hits.Select(h => h.Source))
            );

            OnProcessDuration(stopwatchProcess);

            return Task.FromResult(moreInformationHistory);
        }

        public IgjAutoridad FindOneAutoridadDelDocumento(string numeroDocumento, string tipoDocumento = "1")
        {
            // Returns the first authority of the first correlative-number bucket, or null when
            // nothing is found.
            return GetAutoridadesDelDocumentoAgrupandoNumeroCorrelativo(numeroDocumento, tipoDocumento)?.FirstOrDefault();
        }

        public List<IgjAutoridad> GetAutoridadesDelDocumentoAgrupandoNumeroCorrelativo(string numeroDocumento, string tipoDocumento = "1")
        {
            // The index name comes from AppSettings; a null name is sent as an empty string.
            var autoridadesIndex = AppSettings.AutoridadesIgjIndex;

            // Construir filtros
            var filterContainers = new List<QueryContainer>();

            // Both matches go into a bool filter, so a document must match both the number and the
            // type, and filter clauses are not scored; the default type "1" applies when the
            // caller gives none.
            filterContainers.Add(Query<IgjAutoridad>.Match(m => m.Field(p => p.Identificacion).Query(numeroDocumento)));
            filterContainers.Add(Query<IgjAutoridad>.Match(m => m.Field(p => p.TipoIdentificacion).Query(tipoDocumento)));

            // Size(0) returns no hits, only the terms aggregation of distinct NumeroCorrelativo
            // values, up to MAX_PAGE_SIZE buckets.
            var body = new SearchDescriptor<IgjAutoridad>()
                .Index(autoridadesIndex ?? "")
                .Query(filterQuery => filterQuery.Bool(boolQuery => boolQuery.Filter(filterContainers)))
                .Aggregations(selector => selector.Terms("numeros-correlativos", c => c.Field(f => f.NumeroCorrelativo).Size(ElasticSearchPagination.MAX_PAGE_SIZE)))
                .Sort(ssd => ssd.Descending(d => d.Id))
                .From(0)
                .Size(0)
                .Source(new Nest.SourceFilter
                {
                    Includes = SourcesIncludeFields.IgjAutoridadesFields
                });

            // Search
            var results = elasticClient.Search<IgjAutoridad>(s => body);

            var numeroCorrelaticos = results
                .Aggregations
                .Terms("numeros-correlativos")
                .Buckets
                .Select(b => b.Key)
                .ToArray() ?? Array.Empty<string>();

            // Each correlative number costs one more search. With buckets A and B holding 3 and 2
            // authorities, two further queries run and the flattened list has 5 entries, A's
            // first. Each of those queries is capped at 10 hits.
            return numeroCorrelaticos
                .SelectMany(numeroCorrelativo => GetAutoridadesPorNumeroCorrelativo(numeroCorrelativo))
                .ToList();
        }

        public List<IgjAutoridad> GetAutoridadesPorNumeroCorrelativo(string numeroCorrelativo)
        {
            var autoridadesIndex = AppSettings.AutoridadesIgjIndex;

            // Construir filtros
            var filterContainers = new List<QueryContainer>();

            // Match is analyzed full-text matching, not an exact term; at most 10 hits come back,
            // highest Id first.
            filterContainers.Add(Query<IgjAutoridad>.Match(m => m.Field(p => p.NumeroCorrelativo).Query(numeroCorrelativo)));

            var body = new SearchDescriptor<IgjAutoridad>()
                .Index(autoridadesIndex ?? "")
                .Query(filterQuery => filterQuery.Bool(boolQuery => boolQuery.Filter(filterContainers)))
                .Sort(ssd => ssd.Descending(d => d.Id))
                .From(0)
                .Size(10)
                .Source(new Nest.SourceFilter
                {
                    Includes = SourcesIncludeFields.IgjAutoridadesFields
                });

            // Search
            var results = elasticClient.Search<IgjAutoridad>(s => body);

            return results.Hits.Select(h => h.Source).ToList();
        }

        public List<IgjSociedad> GetSociedadesPorNumeroCorrelativo(params string[] numerosCorrelativos)
        {
            var sociedadesIndex = AppSettings.SociedadesIgjIndex;

            // Construir filtros
            var filterContainers = new List<QueryContainer>();

            // Each number becomes a should clause, and the bool holds only should clauses, so a
            // document matching any one number is returned; results are capped at 10 hits, highest
            // Id first.
            foreach (var numeroCorrelativo in numerosCorrelativos)
            {
                filterContainers.Add(Query<IgjSociedad>.Match(m => m.Field(p => p.NumeroCorrelativo).Query(numeroCorrelativo)));
            }

            var body = new SearchDescriptor<IgjSociedad>()
                .Index(sociedadesIndex ?? "")
                .Query(filterQuery => filterQuery.Bool(boolQuery => boolQuery.Should(filterContainers.ToArray())))
                .Sort(ssd => ssd.Descending(d => d.Id))
                .From(0)
                .Size(10);

            // Search
            var results = elasticClient.Search<IgjSociedad>(s => body);

            return results.Hits.Select(h => h.Source).ToList();
        }

        public TResult Search<TResult, TResultConverter>(SourcesSearchTerms terms, TResultConverter converter)
            where TResult : ISourcesSearchResult, new()
            where TResultConverter : JsonConverter<TResult>, ISourcesSearchResultConverter
        {
            var errors = new ErrorCollection();

            TResult result;

            var preparationDuration = Stopwatch.StartNew();

            if (converter is null)
            {
                errors.Add(new Error(Resources.PackSearchResourceConverterNotFound));

                throw new ValidationErrorException(errors);
            };

            // Terms are validated as the Ecuador AntecedentesPenalesPack command whatever TResult
            // is; problems collect in errors and are thrown together.
            RequestContentValidator.Validate(terms, PackSearchResourceSource.Ecuador, 
                PackSearchResourceCommand.AntecedentesPenalesPack, errors);

            if (errors.Any())
                throw new ValidationErrorException(errors);

            OnPreparationDuration(preparationDuration);

            var stopwatchGateway = Stopwatch.StartNew();

            var hits = SearchHits(mainClient, settings.Main.Index, terms, 1, out var total);

            if (errors.Any())
                throw new ValidationErrorException(errors);

            OnGatewayDuration(stopwatchGateway);

            // With no hits the converter receives
            // {"Message":"","RecordCount":[{"RecordCount":total}]}; otherwise Message holds the
            // first hit only, so any later hits are dropped.
            var stopwatchProcess = Stopwatch.StartNew();

            // The reply in the shape the converters read: the first hit (or "") and the count.
            result = JsonConverter.ToObject<TResult>(converter, JsonConvert.SerializeObject(new
            {
                Message = hits.Count == 0 ? (object)"" : hits[0],
                RecordCount = new[] { new { RecordCount = total } }
            }));

            OnProcessDuration(stopwatchProcess);

            return result;
        }

        #endregion

        #region --- OnEvents ---

        /// <summary>
        /// These helpers stop the given stopwatch before raising the event, so the reported Elapsed
        /// is fixed; with no subscriber the null-conditional call does nothing.
        /// </summary>
        private void OnPreparationDuration(Stopwatch stopwatch)
        {
            stopwatch.Stop();

            PreparationDuration?.Invoke(this, new StopwatchEventArgs(stopwatch.Elapsed));
        }

        private void OnGatewayDuration(Stopwatch stopwatch)
        {
            stopwatch.Stop();

            GatewayDuration?.Invoke(this, new StopwatchEventArgs(stopwatch.Elapsed));
        }

        private void OnProcessDuration(Stopwatch stopwatch)
        {
            stopwatch.Stop();

            ProcessDuration?.Invoke(this, new StopwatchEventArgs(stopwatch.Elapsed));
        }

        #endregion
    }
}
