/*
 * A shared base for the module's application services: it holds the repositories and managers that
 * subclasses use, builds per-tenant database contexts, and carries out source search and
 * evaluation. SearchAsync and EvaluateAsync each check their request and then call
 * SearchEnabledSourcesAsync, which runs one ElasticSearchService query per enabled source.
 * EvaluateAsync compares the hits with the previous evaluation's stored matches, then writes the
 * evaluation, its request data and one match row per hit in a single unit of work bound to the
 * current tenant. The two constructors fill different fields, and the rest come through property
 * injection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Features;
using Abp.Configuration;
using Abp.EntityFrameworkCore;
using Abp.Domain.Repositories;
using Abp.MultiTenancy;
using Abp.Timing;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Diagnostics;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.LdiModule.Api;
using Peltafen.Compliance.LdiModule.Configuration.Dto;
using Peltafen.Compliance.LdiModule.SearchEngines;
using Peltafen.Compliance.LdiModule.Settings;
using Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.SettingsModels;
using Peltafen.Compliance.Storage;
using Peltafen.Compliance.Timing;

namespace Peltafen.Compliance.LdiModule
{
    public abstract partial class LdiApplicationServiceBase
    {
        /// <summary>
        /// Only the first constructor sets this, so CreateDbContext needs a service built with that
        /// constructor.
        /// </summary>
        private readonly IDbPerTenantConnectionStringResolver connectionStringResolver;

        protected readonly IFeatureChecker featureChecker;
        protected readonly ITempFileCacheManager tempFileCacheManager;
        protected readonly IRepository<SearchConfiguration, long> searchConfigurationRepo;
        protected readonly IRepository<HostBulletinsCountry> hostBulletinsCountryRepo;
        protected readonly IRepository<HostBulletinsCountryRegion> hostBulletinsCountryRegionRepo;
        protected readonly IRepository<HostBulletinsTerm> hostBulletinsTermRepo;
        protected readonly IRepository<Evaluation, long> evaluationRepo;
        protected readonly IRepository<EvaluationMatch, long> evaluationMatchRepo;
        protected readonly IRepository<EvaluationBulletin, long> evaluationBulletinRepo;
        protected readonly IRepository<Tag, long> tagRepo;
        protected readonly IRepository<Tenant> tenantRepository;

        /// <summary>
        /// Both constructors chain here, so every service uses the module's localization source.
        /// </summary>
        protected LdiApplicationServiceBase()
        {
            LocalizationSourceName = ComplianceModuleConst.LocalizationSourceName;
        }

        /// <summary>
        /// Sets the connection resolver and the search, evaluation, match and tenant repositories;
        /// the temp-file cache and the bulletin and tag repositories stay null.
        /// </summary>
        protected LdiApplicationServiceBase(
            IDbPerTenantConnectionStringResolver connectionStringResolver,
            IWebHostEnvironment hostingEnvironment,
            ITimeZoneService timeZoneService,
            IFeatureChecker featureChecker,
            UserManager userManager,
            TenantManager tenantManager,
            IRepository<SearchConfiguration, long> searchConfigurationRepo,
            IRepository<Evaluation, long> evaluationRepo,
            IRepository<EvaluationMatch, long> evaluationMatchRepo,
            IRepository<Tenant> tenantRepository)
            : this()
        {
            this.connectionStringResolver = connectionStringResolver;
            this.featureChecker = featureChecker;
            this.searchConfigurationRepo = searchConfigurationRepo;
            this.evaluationRepo = evaluationRepo;
            this.evaluationMatchRepo = evaluationMatchRepo;
            this.tenantRepository = tenantRepository;
        }

        /// <summary>
        /// Sets the temp-file cache and the bulletin, evaluation and tag repositories, but not the
        /// connection resolver.
        /// </summary>
        protected LdiApplicationServiceBase(
            IWebHostEnvironment hostingEnvironment,
            ITimeZoneService timeZoneService,
            IFeatureChecker featureChecker,
            ITempFileCacheManager tempFileCacheManager,
            TenantManager tenantManager,
            IRepository<SearchConfiguration, long> searchConfigurationRepo,
            IRepository<HostBulletinsCountry> hostBulletinsCountryRepo,
            IRepository<HostBulletinsCountryRegion> hostBulletinsCountryRegionRepo,
            IRepository<HostBulletinsTerm> hostBulletinsTermRepo,
            IRepository<Evaluation, long> evaluationRepo,
            IRepository<EvaluationMatch, long> evaluationMatchRepo,
            IRepository<EvaluationBulletin, long> evaluationBulletinRepo,
            IRepository<Tag, long> tagRepo,
            IRepository<Tenant> tenantRepository)
            : this()
        {
            this.featureChecker = featureChecker;
            this.tempFileCacheManager = tempFileCacheManager;
            this.searchConfigurationRepo = searchConfigurationRepo;
            this.hostBulletinsCountryRepo = hostBulletinsCountryRepo;
            this.hostBulletinsCountryRegionRepo = hostBulletinsCountryRegionRepo;
            this.hostBulletinsTermRepo = hostBulletinsTermRepo;
            this.evaluationRepo = evaluationRepo;
            this.evaluationMatchRepo = evaluationMatchRepo;
            this.evaluationBulletinRepo = evaluationBulletinRepo;
            this.tagRepo = tagRepo;
            this.tenantRepository = tenantRepository;
        }

        /// <summary>
        /// These are property-injected, so they stay null until the container sets them after
        /// construction.
        /// </summary>
        public LdiSettingsRepository _settingsRepository { get; set; }

        public LdiRepository _ldiRepository { get; set; }

        public LdiLogsManager _ldiLogsManager { get; set; }

        public LdiExternalServicesSettingsService _ldiExternalServicesSettingsService { get; set; }

        /// <summary>
        /// Context of the host's data (HostSources), property-injected.
        /// </summary>
        public IDbContextProvider<ComplianceDbContext> hostDbContextProvider { get; set; }

        /// <summary>
        /// The context of the current unit of work (Evaluations, Dashboard).
        /// </summary>
        protected Task<ComplianceDbContext> GetDbContextAsync()
        {
            // Returns the context bound to the current unit of work, so it must be called inside
            // an active one.
            return hostDbContextProvider.GetDbContextAsync();
        }

        protected HttpContext HttpContext => HttpContextAccessor.HttpContext;

        /// <summary>
        /// Whether the UI component named by the given bool setting is shown.
        /// </summary>
        protected bool IsVisibleComponent(string settingName)
        {
            // The component is visible when SettingManager resolves the setting to true for the
            // current session.
            return SettingManager.GetSettingValue<bool>(settingName);
        }

        /// <summary>
        /// A context of its own on the tenant's database.
        /// </summary>
        protected ComplianceDbContext CreateDbContext(int tenantId)
        {
            // Resolves the tenant's own connection string, so the context points at that tenant's
            // database and not at the unit of work's; the caller owns the new context and must
            // dispose it.
            var connectionString = connectionStringResolver.GetNameOrConnectionString(
                new DbPerTenantConnectionStringResolveArgs(tenantId, MultiTenancySides.Tenant));

            return new ComplianceDbContext(new DbContextOptionsBuilder<ComplianceDbContext>().UseNpgsql(connectionString).Options);
        }

        protected Task<List<HostSource>> GetHostSourcesAsync()
        {
            // Sorted by Order, which also fixes the order of hits when this list is passed on to
            // the search.
            return HostSourceRepository.GetAll().OrderBy(s => s.Order).ToListAsync();
        }

        protected HostSourceDto GetHostSource(string sourceId, List<HostSource> sources)
        {
            // Matches on the id's string form, since the search terms carry ids as strings; an
            // unknown id gives null.
            var source = sources.FirstOrDefault(s => s.Id.ToString() == sourceId);

            return source == null ? null : ObjectMapper.Map<HostSourceDto>(source);
        }

        /// <summary>
        /// Searches the sources; the result's value is a SourcesSearchResponse.
        /// </summary>
        protected async Task<ObjectResult> SearchAsync(SourcesSearchRequest request, int apiVersion, List<HostSource> sources)
        {
            // A name that is empty or only whitespace is refused through BadRequest before any
            // search runs.
            if (string.IsNullOrWhiteSpace(request.Name))
            {
                return BadRequest(nameof(request.Name), "NameIsRequired");
            }

            var hits = await SearchEnabledSourcesAsync(request.Name, request.DocumentNumber, apiVersion, sources);

            return new ObjectResult(new SourcesSearchResponse { Results = hits });
        }

        /// <summary>
        /// The first hit of each enabled source; v1 hits carry no source, v2 logs the timings of each search.
        /// </summary>
        private async Task<List<Hit>> SearchEnabledSourcesAsync(string name, string documentNumber, int apiVersion, List<HostSource> sources)
        {
            var tenantId = GetCurrentTenantIdOrCrash();
            // The search settings and the service are both tied to the session's tenant.
            var searchService = new ElasticSearchService(await ElasticSearchSettings.CreateAsync(tenantId), tenantId);

            // Timings are logged from API version 2 on; version 1 attaches no handlers.
            if (apiVersion > 1)
            {
                searchService.PreparationDuration += OnStopwatchEvent;
                searchService.GatewayDuration += OnStopwatchEvent;
                searchService.ProcessDuration += OnStopwatchEvent;
            }

            var hits = new List<Hit>();

            // One query per enabled source, each limited to that source's id, so three enabled
            // sources make three queries and give at most three hits, in the list's order.
            foreach (var source in sources.Where(s => s.Enabled))
            {
                var terms = new SourcesSearchTerms { Name = name, DocumentNumber = documentNumber, SourceIds = new[] { source.Id.ToString() } };
                // A new converter for each source, so the hit it fills is never shared between
                // sources.
                var converter = new SourcesSearchResultConverter<SourcesSearchHitResult> { Source = GetHostSource(source.Id.ToString(), sources), Subject = terms };

                if (searchService.Search<SourcesSearchHitResult, SourcesSearchResultConverter<SourcesSearchHitResult>>(terms, converter).Found)
                {
                    // The source id is set on the hit here because Key in EvaluateAsync compares
                    // hits by it.
                    converter.Hit.SourceId = source.Id.ToString();
                    converter.Hit.Source = apiVersion == 1 ? null : converter.Source;
                    hits.Add(converter.Hit);
                }
            }

            return hits;
        }

        /// <summary>
        /// Evaluates the subject against the sources and compares with its previous evaluation;
        /// the result's value is an EvaluationResponse.
        /// </summary>
        protected async Task<ObjectResult> EvaluateAsync(EvaluationRequest request, int apiVersion, Evaluation previousEvaluation, List<HostSource> sources)
        {
            // The document id is required here, while the name may be left empty.
            if (string.IsNullOrWhiteSpace(request.IdToCheck))
            {
                return BadRequest(nameof(request.IdToCheck), "IdToCheckIsRequired");
            }

            var tenantId = GetCurrentTenantIdOrCrash();
            var hits = await SearchEnabledSourcesAsync(request.Name, request.IdToCheck, apiVersion, sources);
            var response = new EvaluationResponse { PreviousEvaluationId = previousEvaluation?.Id, Matches = hits };

            // The tenant is set on the unit of work, so the lookup of previous matches and all the
            // inserts work on the current tenant's data.
            using (var unitOfWork = UnitOfWorkManager.Begin())
            using (UnitOfWorkManager.Current.SetTenantId(tenantId))
            {
                // The previous matches as stored, dates kept as written, to compare hit by hit.
                var previousHits = previousEvaluation == null
                    ? new List<Hit>()
                    : (await evaluationMatchRepo.GetAllListAsync(m => m.EvaluationId == previousEvaluation.Id))
                        .Select(m => JsonConvert.DeserializeObject<Hit>(m.Entry, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }))
                        .ToList();

                // Two hits count as the same when both the source id and the serialized document
                // match; the same record found in source 3 and in source 4 gives two different
                // keys.
                string Key(Hit hit) => hit.SourceId + JsonConvert.SerializeObject(hit.Doc);

                // New matches are current hits not seen before, and removed matches are stored
                // hits not seen now; each comparison scans the other list, so n current and m
                // previous hits cost n×m key builds.
                response.NewMatches = hits.Where(h => !previousHits.Any(p => Key(p) == Key(h))).ToList();
                response.RemovedMatches = previousHits.Where(p => !hits.Any(h => Key(h) == Key(p))).ToList();
                // Removed hits keep the source stored with them, except under version 1, which
                // drops it as the search does.
                response.RemovedMatches.ForEach(h => h.Source = apiVersion == 1 ? null : h.Source);

                var evaluation = new Evaluation
                {
                    TenantId = tenantId,
                    UserId = AbpSession.UserId ?? 0,
                    EvaluatedOn = Clock.Now,
                    Name = request.Name,
                    DocumentNumber = request.IdToCheck,
                    MatchesCount = hits.Count,
                    PreviousEvaluationId = previousEvaluation?.Id
                };
                // Inserts and returns the id at once, because the clob row and the match rows
                // below use it as their key and their EvaluationId.
                response.EvaluationId = await evaluationRepo.InsertAndGetIdAsync(evaluation);

                // The request, stored under the evaluation's own key, as the report reads it.
                hostDbContextProvider.GetDbContext().Set<EvaluationClobData>()
                    .Add(new EvaluationClobData { Id = evaluation.Id, TenantId = tenantId, Data = JsonConvert.SerializeObject(request) });
                evaluation.EvaluationClobDataId = evaluation.Id;

                foreach (var hit in hits)
                {
                    // One row for each current hit; Name is taken from the document's name field
                    // and is null when the document or that field is missing.
                    await evaluationMatchRepo.InsertAsync(new EvaluationMatch
                    {
                        EvaluationId = evaluation.Id,
                        TenantId = tenantId,
                        Entry = hit.AsRaw(),
                        SourceId = hit.SourceId,
                        Source = hit.Source,
                        Name = hit.Doc?.Value<string>("name")
                    });
                }

                // Nothing is saved unless this completes, so an exception earlier discards the
                // evaluation, its clob row and its matches.
                await unitOfWork.CompleteAsync();
            }

            return new ObjectResult(response);
        }

        /// <summary>
        /// The criminal-record certificate as the public API returns it.
        /// </summary>
        protected object AntecedentesPenalesDto(EcuadorAntecedentesPenalesPackSearchResult result)
        {
            // Only the crime and the output string are returned, as an anonymous object.
            return new { result.Crime, result.StringOut };
        }

        protected void OnStopwatchEvent(object sender, StopwatchEventArgs e)
        {
            // With a sender of type X, an event named N and 1.9 s elapsed, this logs "X N 1900
            // ms", with the milliseconds cut to a whole number.
            Logger.Info($"{sender?.GetType().Name} {e.Name} {(long)e.Elapsed.TotalMilliseconds} ms");
        }

        // The members the tenant configuration and tenant settings services use.

        public IRepository<HostSource> HostSourceRepo { get; set; }

        public IRepository<BulletinsSource> BulletinsSourceRepo { get; set; }

        public IRepository<BulletinApiSource> BulletinApiSourceRepo { get; set; }

        public IRepository<HostBulletinsCountry> HostBulletinsCountryRepo { get; set; }

        public TenantManager TenantManager { get; set; }

        /// <summary>
        /// Localization keys of the messages the services show.
        /// </summary>
        protected static class L
        {
            public static class Confirm
            {
                public const string NotAllowed = "NotAllowed";
            }
        }

        protected Task<HostSource> GetHostSourceByIdAsync(int id)
        {
            // GetAsync throws when no host source has the id; it does not return null.
            return HostSourceRepo.GetAsync(id);
        }

        protected ClientSourceEditInput GetClientSourceForEdit(HostSource source)
        {
            // Copies only Id, Auth and Download from the source.
            return new ClientSourceEditInput { Id = source.Id, Auth = source.Auth, Download = source.Download };
        }

        protected SearchConfigurationDto GetSearchConfigurationForEdit(SearchConfiguration configuration)
        {
            return ObjectMapper.Map<SearchConfigurationDto>(configuration);
        }

        /// <summary>
        /// Completes the preset with the data shown beside it.
        /// </summary>
        protected async Task FillComplementaryDataAsync(SearchConfigurationDto configuration)
        {
            // Country is filled only when CountryId is set, and is otherwise left as it was.
            if (configuration.CountryId.HasValue)
                configuration.Country = ObjectMapper.Map<HostBulletinsCountryDto>(await HostBulletinsCountryRepo.FirstOrDefaultAsync(configuration.CountryId.Value));
        }
    }
}
