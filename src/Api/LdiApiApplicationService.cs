/*
 * Exposes the tenant-side LDI HTTP endpoints under api/ldi: sources search and evaluation in v1
 * and v2 forms, a sources listing, a FechaNovedad lookup and an evaluation report. Each action
 * gets the tenant from the session and scopes the unit of work to it. It then loads the tenant's
 * ElasticSeachSettings and, if they report an error object, returns that as the response before
 * any search work. The search, evaluation and host-source loading come from
 * LdiApplicationServiceBase. The v2, listing and FechaNovedad actions time their stages with
 * nested stopwatches whose StoppedWatch handlers write LdiPerfLogEntry records sharing one
 * per-request session id, while the v1 actions carry LdiHitV1Attribute, which reshapes hits after
 * the action returns.
 */
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Abp.Web.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.Diagnostics;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.LdiModule.Configuration;
using Peltafen.Compliance.LdiModule.SearchEngines;
using Peltafen.Compliance.LdiModule.Settings;
using Peltafen.Compliance.Localization;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.Timing;

namespace Peltafen.Compliance.LdiModule.Api
{
    /// <summary>
    /// Results are returned unwrapped and the controller is hidden from the API explorer; it is
    /// marked for the tenant side, and every action below asks MultiTenancyHelper for the session
    /// tenant id.
    /// </summary>
    [Route("api/ldi")]
    [Produces("application/json")]
    [MultiTenancySide(MultiTenancySides.Tenant)]
    [DontWrapResult]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class LdiApiApplicationService : LdiApplicationServiceBase, ILdiApiApplicationService
    {
        /// <summary>
        /// Holds no state of its own; every dependency is passed to the base class, which supplies
        /// the repositories, settings and helpers the actions use.
        /// </summary>
        public LdiApiApplicationService(
            IDbPerTenantConnectionStringResolver connectionStringResolver,
            IWebHostEnvironment hostingEnvironment,
            ITimeZoneService timeZoneService,
            Abp.Application.Features.IFeatureChecker featureChecker,
            UserManager userManager,
            TenantManager tenantManager,
            IRepository<SearchConfiguration, long> searchConfigurationRepo,
            IRepository<Evaluation, long> evaluationRepo,
            IRepository<EvaluationMatch, long> evaluationMatchRepo,
            IRepository<Tenant> tenantRepository) :
            base(connectionStringResolver, hostingEnvironment, timeZoneService, featureChecker, userManager, tenantManager, searchConfigurationRepo, evaluationRepo, evaluationMatchRepo, tenantRepository)
        {
        }

        /// <summary>
        /// The v1 search runs without an ambient unit of work and writes no usage or timing
        /// records; the LdiHitV1 filter rewrites its response after it returns, clearing Source on
        /// each hit.
        /// </summary>
        [LdiHitV1]
        [HttpPost("v1/SourcesSearch")]
        [UnitOfWork(IsDisabled = true)]
        [AbpAuthorize("Ldi.Tenant.Api.SourcesSearch")]
        public async Task<ObjectResult> SourcesSearchV1Async([FromBody] SourcesSearchRequest request)
        {
            // The tenant id comes from the ABP session; the using block scopes the current unit of
            // work's tenant to it until the block is disposed.
            int tenantId = MultiTenancyHelper.GetTenantId(AbpSession);

            using (CurrentUnitOfWork.SetTenantId(tenantId))
            {
                // The cache flag is set before sources are loaded and the search runs; these
                // actions only ever set it to true and never reset it.
                if (request.PerformCacheNow)
                {
                    SearchService.PerformCacheRequested = true;
                }

                var sources = await GetHostSourcesAsync();

                // displays errors arising from configuration or lack of one.
                // this ensures that the settings stay as they should
                // instead of getting unnoticed until a changer requires them
                
                ElasticSeachSettings searchSettings = await ElasticSearchSettings.CreateAsync(tenantId);
                // Any error object from the settings ends the request and becomes the response
                // body, with no status code set here, so the search is not attempted with failing
                // settings.
                if(searchSettings.GetError() is object _Error)
                {
                    return new ObjectResult(_Error);
                }

                // Passes API version 1 and the already loaded sources to the shared SearchAsync.
                return await SearchAsync(request, 1, sources);
            }
        }

        /// <summary>
        /// Unlike v1, this runs inside a unit of work and records usage through ServiceUsage. It
        /// also logs up to three timings per call, Total, GetHostSourcesAsync and SourcesSearch,
        /// all tagged with one session id. No LdiHitV1 filter is applied, so hits keep their
        /// Source.
        /// </summary>
        [UnitOfWork(IsDisabled = false)]
        [HttpPost("v2/SourcesSearch")]
        [AbpAuthorize("Ldi.Tenant.Api.SourcesSearch")]
        public async Task<ObjectResult> SourcesSearchV2Async([FromBody] SourcesSearchRequest request)
        {
            int tenantId = MultiTenancyHelper.GetTenantId(AbpSession);

            using (CurrentUnitOfWork.SetTenantId(tenantId))
            using (var dbContext = CreateDbContext(tenantId))
            using (var usage = new ServiceUsage(tenantId, Peltafen.Compliance.LdiModule.Configuration.Constants.Usage.SourcesSearch, L(LocalizationConstants.TypeLdi)))
            {
                // The outer timer covers everything after the using resources are created,
                // including an early return on a settings error.
                var stopwatch = Stopwatch.StartNew();

                // A fresh GUID per request lets the log entries of one call be joined.
                string sessionId = Guid.NewGuid().ToString();

                // Local handlers capture usage, sessionId and stopwatch; each writes one
                // LdiPerfLogEntry with the measured duration and whether an exception was in
                // flight.
                void onStoppedWatchTotal(object sender, StopwatchDurationEventArgs args)
                {
                    Logger.Info(new LdiPerfLogEntry(usage.TenantId, "SourcesSearch", "Total", sessionId, args.Duration, Abp.Logging.LogSeverity.Info, args.HasException));

                    // Detaches itself after logging so the total is written once per stopwatch.
                    stopwatch.StoppedWatch -= onStoppedWatchTotal;
                }

                void onStoppedWatchGetHostSources(object sender, StopwatchDurationEventArgs args)
                {
                    Logger.Info(new LdiPerfLogEntry(usage.TenantId, "SourcesSearch", "GetHostSourcesAsync", sessionId, args.Duration, Abp.Logging.LogSeverity.Info, args.HasException));

                    stopwatch.StoppedWatch -= onStoppedWatchGetHostSources;
                }

                void onStoppedWatchSourcesSearch(object sender, StopwatchDurationEventArgs args)
                {
                    Logger.Info(new LdiPerfLogEntry(usage.TenantId, "SourcesSearch", "SourcesSearch", sessionId, args.Duration, Abp.Logging.LogSeverity.Info, args.HasException));

                    stopwatch.StoppedWatch -= onStoppedWatchSourcesSearch;
                }

                stopwatch.StoppedWatch += onStoppedWatchTotal;
                try
                {
                    if (request.PerformCacheNow)
                    {
                        SearchService.PerformCacheRequested = true;
                    }

                    // This timer's finally wraps the settings check and the whole search, so its
                    // GetHostSourcesAsync entry includes time spent in SearchAsync; for example,
                    // 40 ms loading sources plus 200 ms searching is logged as about 240 ms.
                    var stopwtachGetHostSources = Stopwatch.StartNew();

                    try
                    {
                        stopwtachGetHostSources.StoppedWatch += onStoppedWatchGetHostSources;

                        var sources = await GetHostSourcesAsync();

                        // displays errors arising from configuration or lack of one.
                        // this ensures that the settings stay as they should
                        // instead of getting unnoticed until a changer requires them

                        ElasticSeachSettings searchSettings = await ElasticSearchSettings.CreateAsync(tenantId);
                        if (searchSettings.GetError() is object _Error)
                        {
                            return new ObjectResult(_Error);
                        }

                        // Started only after the settings pass, so a settings error yields Total
                        // and GetHostSourcesAsync entries but no SourcesSearch entry.
                        var stopwatchSourcesSearch = Stopwatch.StartNew();
                        try
                        {
                            stopwatchSourcesSearch.StoppedWatch += onStoppedWatchSourcesSearch;

                            // Returning from inside the nested try blocks still runs all three
                            // finally blocks, innermost first: the search timer, then the sources
                            // timer, then the total.
                            return await SearchAsync(request, 2, sources);
                        }
                        finally
                        {
                            stopwatchSourcesSearch.Stop();
                        }

                    }
                    finally
                    {
                        stopwtachGetHostSources.Stop();
                    }
                }
                finally
                {
                    stopwatch.Stop();
                }
            }
        }

        /// <summary>
        /// Evaluation v1 works like the v1 search: no unit of work and no timing. The LdiHitV1
        /// filter replaces each Hit in the response matches with a HitV1.
        /// </summary>
        [HttpPost("v1/Evaluate")]
        [AbpAuthorize("Ldi.Tenant.Api.Evaluate")]
        [UnitOfWork(IsDisabled = true)]
        [LdiHitV1]
        public async Task<ObjectResult> EvaluateV1Async(EvaluationRequest request)
        {
            int tenantId = MultiTenancyHelper.GetTenantId(AbpSession);

            using (CurrentUnitOfWork.SetTenantId(tenantId))
            {

                // The last stored evaluation for IdToCheck is read first, before the cache flag
                // and settings, and handed to EvaluateAsync as the previous evaluation.
                var previousEvaluation = await Evaluation.GetLastAsync(request.IdToCheck);

                if (request.PerformCacheNow)
                {
                    SearchService.PerformCacheRequested = true;
                }

                var sources = await GetHostSourcesAsync();

                // displays errors arising from configuration or lack of one.
                // this ensures that the settings stay as they should
                // instead of getting unnoticed until a changer requires them

                ElasticSeachSettings searchSettings = await ElasticSearchSettings.CreateAsync(tenantId);
                if (searchSettings.GetError() is object _Error)
                {
                    return new ObjectResult(_Error);
                }

                // Version 1, the previous evaluation and the loaded sources go to the shared
                // EvaluateAsync.
                return await EvaluateAsync(request, 1, previousEvaluation, sources);
            }
        }

        /// <summary>
        /// v2 evaluation mirrors the v2 search but runs with the unit of work disabled. It records
        /// usage and logs Total, GetHostSourcesAsync and Evaluate timings under one session id.
        /// </summary>
        [HttpPost("v2/Evaluate")]
        [AbpAuthorize("Ldi.Tenant.Api.Evaluate")]
        [UnitOfWork(IsDisabled = true)]
        public async Task<ObjectResult> EvaluateV2Async(EvaluationRequest request)
        {
            int tenantId = MultiTenancyHelper.GetTenantId(AbpSession);

            using (CurrentUnitOfWork.SetTenantId(tenantId))
            using (var dbContext = CreateDbContext(tenantId))
            using (var usage = new ServiceUsage(tenantId, Peltafen.Compliance.LdiModule.Configuration.Constants.Usage.Evaluate, L(LocalizationConstants.TypeLdi)))
            {
                var stopwatch = Stopwatch.StartNew();
                string sessionId = Guid.NewGuid().ToString();

                void onStoppedWatchTotal(object sender, StopwatchDurationEventArgs args)
                {
                    Logger.Info(new LdiPerfLogEntry(usage.TenantId, "Evaluate", "Total", sessionId, args.Duration, Abp.Logging.LogSeverity.Info, args.HasException));

                    stopwatch.StoppedWatch -= onStoppedWatchTotal;
                }

                void onStoppedWatchGetHostSources(object sender, StopwatchDurationEventArgs args)
                {
                    Logger.Info(new LdiPerfLogEntry(usage.TenantId, "Evaluate", "GetHostSourcesAsync", sessionId, args.Duration, Abp.Logging.LogSeverity.Info, args.HasException));
                    stopwatch.StoppedWatch -= onStoppedWatchGetHostSources;
                }

                void onStoppedWatchEvaluate(object sender, StopwatchDurationEventArgs args)
                {
                    Logger.Info(new LdiPerfLogEntry(usage.TenantId, "Evaluate", "Evaluate", sessionId, args.Duration, Abp.Logging.LogSeverity.Info, args.HasException));

                    stopwatch.StoppedWatch -= onStoppedWatchEvaluate;
                }

                // Only the total handler is attached up front; each stage handler is attached to
                // its own timer when that timer starts.
                stopwatch.StoppedWatch += onStoppedWatchTotal;

                try
                {
                    // This read is inside the timed block, so it counts toward Total but not
                    // toward any stage timer.
                    var previousEvaluation = await Evaluation.GetLastAsync(request.IdToCheck);

                    if (request.PerformCacheNow)
                    {
                        SearchService.PerformCacheRequested = true;
                    }

                    var stopwtachGetHostSources = Stopwatch.StartNew();

                    try
                    {
                        stopwtachGetHostSources.StoppedWatch += onStoppedWatchGetHostSources;

                        var sources = await GetHostSourcesAsync();

                        // displays errors arising from configuration or lack of one.
                        // this ensures that the settings stay as they should
                        // instead of getting unnoticed until a changer requires them

                        ElasticSeachSettings searchSettings = await ElasticSearchSettings.CreateAsync(tenantId);
                        if (searchSettings.GetError() is object _Error)
                        {
                            return new ObjectResult(_Error);
                        }

                        // Started after the settings check, so the Evaluate entry is absent when
                        // the settings return an error.
                        var stopwatchEvaluate = Stopwatch.StartNew();
                        try
                        {
                            stopwatchEvaluate.StoppedWatch += onStoppedWatchEvaluate;

                            return await EvaluateAsync(request, 2, previousEvaluation, sources);
                        }
                        finally
                        {
                            stopwatchEvaluate.Stop();
                        }

                    }
                    finally
                    {
                        stopwtachGetHostSources.Stop();
                    }
                }
                finally
                {
                    stopwatch.Stop();
                }
            }
        }

        /// <summary>
        /// Lists the tenant's host sources under the SourcesSearch permission, records usage and
        /// logs Total and GetHostSourcesAsync timings. The settings are still validated, so a
        /// configuration error is reported here too, even though the listing does not search.
        /// </summary>
        [HttpGet("v1/Sources")]
        [AbpAuthorize("Ldi.Tenant.Api.SourcesSearch")]
        public async Task<ObjectResult> GetSourcesAsync()
        {
            int tenantId = MultiTenancyHelper.GetTenantId(AbpSession);

            using (CurrentUnitOfWork.SetTenantId(tenantId))
            using (var usage = new ServiceUsage(tenantId, Peltafen.Compliance.LdiModule.Configuration.Constants.Usage.Sources, L(LocalizationConstants.TypeLdi)))
            {
                var stopwatch = Stopwatch.StartNew();

                string sessionId = Guid.NewGuid().ToString();

                void onStoppedWatchTotal(object sender, StopwatchDurationEventArgs args)
                {
                    Logger.Info(new LdiPerfLogEntry(usage.TenantId, "Sources", "Total", sessionId, args.Duration, Abp.Logging.LogSeverity.Info, args.HasException));

                    stopwatch.StoppedWatch -= onStoppedWatchTotal;
                }

                void onStoppedWatchGetHostSources(object sender, StopwatchDurationEventArgs args)
                {
                    Logger.Info(new LdiPerfLogEntry(usage.TenantId, "Sources", "GetHostSourcesAsync", sessionId, args.Duration, Abp.Logging.LogSeverity.Info, args.HasException));

                    stopwatch.StoppedWatch -= onStoppedWatchGetHostSources;
                }

                stopwatch.StoppedWatch += onStoppedWatchTotal;

                try
                {
                    var stopwtachGetHostSources = Stopwatch.StartNew();

                    try
                    {
                        stopwtachGetHostSources.StoppedWatch += onStoppedWatchGetHostSources;

                        var sources = await GetHostSourcesAsync();

                        // displays errors arising from configuration or lack of one.
                        // this ensures that the settings stay as they should
                        // instead of getting unnoticed until a changer requires them

                        ElasticSeachSettings searchSettings = await ElasticSearchSettings.CreateAsync(tenantId);
                        if (searchSettings.GetError() is object _Error)
                        {
                            return new ObjectResult(_Error);
                        }

                        // Sources are wrapped in GetSourcesResponse only after the settings pass.
                        return new ObjectResult(new GetSourcesResponse(sources));
                    }
                    finally
                    {
                        stopwtachGetHostSources.Stop();
                    }
                }
                finally
                {
                    stopwatch.Stop();
                }
            }
        }

        /// <summary>
        /// Returns whatever ElasticSearchService.GetFechaNovedadAsync yields, behind the
        /// SourcesSearch permission and the same settings check, with Total and FechaNovedad
        /// timings.
        /// </summary>
        [HttpGet("v1/FechaNovedad")]
        [AbpAuthorize("Ldi.Tenant.Api.SourcesSearch")]
        public async Task<ObjectResult> GetFechaNovedadAsync()
        {
            int tenantId = MultiTenancyHelper.GetTenantId(AbpSession);

            using (CurrentUnitOfWork.SetTenantId(tenantId))
            using (var usage = new ServiceUsage(tenantId, Peltafen.Compliance.LdiModule.Configuration.Constants.Usage.FechaNovedad, L(LocalizationConstants.TypeLdi)))
            {
                var stopwatch = Stopwatch.StartNew();

                string sessionId = Guid.NewGuid().ToString();

                void onStoppedWatchTotal(object sender, StopwatchDurationEventArgs args)
                {
                    Logger.Info(new LdiPerfLogEntry(usage.TenantId, "FechaNovedad", "Total", sessionId, args.Duration, Abp.Logging.LogSeverity.Info, args.HasException));

                    stopwatch.StoppedWatch -= onStoppedWatchTotal;
                }

                void onStoppedWatchFechaNovedad(object sender, StopwatchDurationEventArgs args)
                {
                    Logger.Info(new LdiPerfLogEntry(usage.TenantId, "FechaNovedad", "FechaNovedad", sessionId, args.Duration, Abp.Logging.LogSeverity.Info, args.HasException));

                    stopwatch.StoppedWatch -= onStoppedWatchFechaNovedad;
                }

                stopwatch.StoppedWatch += onStoppedWatchTotal;

                try
                {
                    // The FechaNovedad timer covers the settings load as well as the service call.
                    var stopwtachElasticSearchService = Stopwatch.StartNew();

                    try
                    {
                        stopwtachElasticSearchService.StoppedWatch += onStoppedWatchFechaNovedad;

                        // displays errors arising from configuration or lack of one.
                        // this ensures that the settings stay as they should
                        // instead of getting unnoticed until a changer requires them

                        ElasticSeachSettings searchSettings = await ElasticSearchSettings.CreateAsync(tenantId);
                        if (searchSettings.GetError() is object _Error)
                        {
                            return new ObjectResult(_Error);
                        }

                        // A new service instance is built per request from the validated settings
                        // and the tenant id.
                        var searchService = new ElasticSearchService(searchSettings, tenantId);
                        var response = await searchService.GetFechaNovedadAsync();

                        return new ObjectResult(response);

                    }
                    finally
                    {
                        stopwtachElasticSearchService.Stop();
                    }
                }
                finally
                {
                    stopwatch.Stop();
                }
            }
        }

        /// <summary>
        /// Builds a report from the latest stored evaluation for IdToCheck: its clob data, its
        /// matches and, on request, a JSON rendering of the matches. It runs in the default unit of
        /// work and records usage but logs no timings.
        /// </summary>
        [HttpPost("v1/EvaluationReport")]
        [AbpAuthorize("Ldi.Tenant.Api.Evaluate")]
        public async Task<ObjectResult> GetEvaluationReportAsync(EvaluationReportRequest request)
        {
            int tenantId = MultiTenancyHelper.GetTenantId(AbpSession);

            using (CurrentUnitOfWork.SetTenantId(tenantId))
            using (var dbContext = CreateDbContext(tenantId))
            using (var usage = new ServiceUsage(tenantId, Peltafen.Compliance.LdiModule.Configuration.Constants.Usage.EvaluationReport, L(LocalizationConstants.TypeLdi)))
            {
                var evaluation = await Evaluation.GetLastAsync(request.IdToCheck);

                // No evaluation, or one without stored clob data, yields an empty response rather
                // than an error, and nothing else is loaded in that case.
                if (evaluation == null || evaluation.EvaluationClobDataId == null)
                {
                    return new ObjectResult(new EvaluationReportResponse());
                }

                var clobData = await EvaluationClobData.GetByIdAsync(evaluation.EvaluationClobDataId.Value);

                // Matches are loaded by the evaluation's id, so they belong to the same evaluation
                // as the clob data.
                var matches = await EvaluationMatch.GetAllListAsync(evaluation.Id);

                string matchesJson = null;

                // JsonEvaluation stays null unless FormatResultsAsJson is set; a null or empty
                // match list becomes the literal [] instead.
                if (request.FormatResultsAsJson)
                {
                    if (matches == null || matches.Count == 0)
                    {
                        matchesJson = "[]";
                    }
                    else
                    {
                        var jsonOptions = new JsonSerializerOptions
                        {
                            WriteIndented = true
                        };
                        // Registers the flattening converter for any Hit value met while
                        // serializing the matches; WriteIndented gives multi-line output.
                        jsonOptions.Converters.Add(new LdiHitV1JsonConverter());

                        foreach (var match in matches)
                        {
                            // Source is cleared on every match before serializing so host-source
                            // data stays out of the JSON. In Hits mode it is filled in again
                            // below, so the JSON and the returned matches can differ.
                            match.Source = null;
                        }

                        matchesJson = JsonSerializer.Serialize(matches, jsonOptions);
                    }
                }

                // The settings are checked only after the database reads and JSON work, so a
                // settings error discards that work and returns the error instead.
                ElasticSeachSettings searchSettings = await ElasticSearchSettings.CreateAsync(tenantId);
                if (searchSettings.GetError() is object _Error)
                {
                    return new ObjectResult(_Error);
                }
                var sources = await GetHostSourcesAsync();
                // Only in Hits classification mode is each match's Source resolved by SourceId
                // from the loaded host sources. In other modes Source is null if JSON was
                // requested and is otherwise left as loaded.
                if (searchSettings.ClassificationMode == NameSearchModes.Hits)
                {
                    foreach (var result in matches)
                    {
                        result.Source = GetHostSource(result.SourceId, sources);
                    }
                }


                return new ObjectResult(new EvaluationReportResponse
                {
                    Evaluation = evaluation,
                    EvaluationClobData = clobData,
                    EvaluationMatches = matches,
                    JsonEvaluation = matchesJson
                });
            }
        }
    }

    /// <summary>
    /// An action filter that reshapes v1 responses after the action runs; it may be placed on any
    /// target, more than once, and is not inherited by derived classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public class LdiHitV1Attribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(ActionExecutedContext context)
        {
            base.OnActionExecuted(context);

            // Only ObjectResult values are inspected; results whose value is neither response
            // type, such as settings error objects, pass through unchanged.
            if (context.Result is ObjectResult objectResult)
            {
                if (objectResult.Value is SourcesSearchResponse sourcesSearchResponse)
                {
                    // ConvertAll runs the lambda on every hit for its side effect of setting
                    // Source to null; the list it builds is not kept.
                    sourcesSearchResponse.Results.ConvertAll(hit => hit.Source = null);
                }
                else if (objectResult.Value is EvaluationResponse evaluationResponse)
                {
                    // Replaces entries in place by index, wrapping each Hit in a HitV1; entries
                    // that are not Hit keep their position and value.
                    for (int i = 0; i < evaluationResponse.Matches.Count; i++)
                    {
                        var result = evaluationResponse.Matches[i];
                        if (result is Hit hit)
                        {
                            evaluationResponse.Matches[i] = new HitV1(hit);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A serialization-only converter for Hit; reading back is not supported and throws.
    /// </summary>
    public class LdiHitV1JsonConverter : System.Text.Json.Serialization.JsonConverter<Hit>
    {
        public override Hit Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
        {
            throw new NotSupportedException();
        }

        public override void Write(System.Text.Json.Utf8JsonWriter writer, Hit value, System.Text.Json.JsonSerializerOptions options)
        {
            // Starts from the hit's raw JSON text; the root must be a JSON object, since
            // EnumerateObject throws for any other kind.
            using (JsonDocument document = JsonDocument.Parse(value.AsRaw()))
            {
                JsonElement root = document.RootElement;

                writer.WriteStartObject();

                foreach (var prop in root.EnumerateObject())
                {
                    // A property named doc in any casing whose value is an object has its members
                    // written at the top level instead of nested: {"id":1,"Doc":{"name":"x"}} is
                    // written as {"id":1,"name":"x"}. A doc that is not an object is copied
                    // unchanged, and a lifted member that shares a top-level name is written as
                    // well.
                    if (string.Compare(prop.Name, "doc", true) == 0 && prop.Value.ValueKind == JsonValueKind.Object)
                    {
                        foreach (var docProp in prop.Value.EnumerateObject())
                        {
                            docProp.WriteTo(writer);
                        }
                    }
                    else
                    {
                        prop.WriteTo(writer);
                    }
                }

                writer.WriteEndObject();
            }
        }
    }
}
