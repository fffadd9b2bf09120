/*
 * Exposes tenant-side evaluation operations: lookups against several external search endpoints,
 * saving an evaluation together with its matches and bulletins, and rendering simple PDF reports.
 * Most lookup methods share one sequence: create a ServiceUsage from the daily and monthly
 * evaluation features, time the external call with a Stopwatch while raising start and finish
 * events, call Increase only after the call returns, and call Log in an outer finally so it runs
 * even when the lookup throws. Endpoint settings are read through SettingManager on every call and
 * parsed with Boolean.Parse and Int32.Parse, so a malformed stored value fails the request.
 * Persisting methods write through the base class repositories and save the unit of work wherever
 * generated ids are needed next. PDF bytes are stored in the temp file cache under the token of
 * the returned FileDto.
 */
using Abp.Application.Features;
using Abp.Authorization;
using Abp.Configuration;
using Abp.Domain.Repositories;
using Abp.EntityFrameworkCore.Repositories;
using Abp.MultiTenancy;
using Abp.Timing;
using Abp.UI;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Peltafen.Compliance.Storage;
using Peltafen.Compliance.Timing;
using Peltafen.Compliance.SettingsModels;
using Peltafen.Compliance.Dto;
using Microsoft.AspNetCore.Mvc;
using Peltafen.Compliance.LdiModule.Settings;
using Peltafen.Compliance.LdiModule;
using System.IO;
using System.Collections.Generic;
using Peltafen.Compliance;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.Ldi.Dto;
using Peltafen.Compliance.LdiModule.Dto;
using Peltafen.Compliance.LdiModule.SearchEngines;
using Peltafen.Compliance.Diagnostics;
using Peltafen.Compliance.Pdf;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using System.Diagnostics;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// ABP admits a caller holding either of the two listed permissions, because
    /// RequireAllPermissions is not set. The tenant-side attribute does not make
    /// AbpSession.TenantId non-null, which is why several methods check it or call Value on it
    /// themselves.
    /// </summary>
    [AbpAuthorize("Ldi.Tenant.Ui", "Ldi.Tenant.Ui.Search")]
    [MultiTenancySide(MultiTenancySides.Tenant)]
    public class LdiEvaluationApplicationService : LdiApplicationServiceBase, ILdiEvaluationApplicationService
    {
        /// <summary>
        /// Passes every dependency to LdiApplicationServiceBase, which exposes the repositories,
        /// featureChecker, tempFileCacheManager and the other members that the methods below use;
        /// the constructor has no logic of its own.
        /// </summary>
        public LdiEvaluationApplicationService(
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
            : base(hostingEnvironment, timeZoneService, featureChecker, tempFileCacheManager, tenantManager, searchConfigurationRepo,
                  hostBulletinsCountryRepo, hostBulletinsCountryRegionRepo, hostBulletinsTermRepo, evaluationRepo, evaluationMatchRepo,
                  evaluationBulletinRepo, tagRepo, tenantRepository)
        {
        }

        /// <summary>
        /// Looks up one record by document number and type through ElasticSearchService and counts
        /// one evaluation of usage when the lookup returns. The tenant is loaded before the outer
        /// try, so a missing session tenant or a missing tenant row fails before usage logging
        /// starts.
        /// </summary>
        [HttpGet]
        public async Task<Peltafen.Compliance.LdiModule.SearchEngines.IgjAutoridad> FindOneAutoridadDelDocumento(string numeroDocumento, string tipoDocumento)
        {

            // One ServiceUsage per request; Increase and Log below act on this instance, so it
            // must exist before the try whose finally calls Log.
            var usage = new ServiceUsage(featureChecker, 
                EditionFeatures.DailyEvaluations, EditionFeatures.MonhtlyEvaluations, 
                Messages.DepletedEvaluationsPerDay, Messages.DepletedEvaluationsPerMonth);

            // AbpSession.TenantId.Value throws when there is no tenant, and the ABP repository
            // GetAsync throws when no row has that id; either way no usage is logged.
            var tenant = await tenantRepository.GetAsync(AbpSession.TenantId.Value);

            try
            {

                // The stopwatch is created outside the inner try so the finally can stop it and
                // report the elapsed time even when the lookup throws.
                var stopwatch = new Stopwatch();

                stopwatch.Start();

                try
                {
                    // The null-conditional call makes this a no-op when nothing subscribes to the
                    // start event; the same operation name is reported again by the finish event
                    // so listeners can pair the two.
                    Handle.ElasticOperationStarted?.Invoke(this, new StopwatchEventArgs("SearchService.FindOneAutoridadDelDocumento", stopwatch));

                    // The endpoint settings are rebuilt on every request, so setting changes apply
                    // without a restart, but each call costs several setting reads.
                    var elasticSearchService = new ElasticSearchService(await GetExternalEndpointAsync(), tenant.Id);

                    var autoridad = await elasticSearchService.FindOneAutoridadDelDocumentoAsync(numeroDocumento, tipoDocumento);

                    // Usage is increased only after a result arrives; an exception from the lookup
                    // skips it, so failed calls are not counted, although Log still runs.
                    await usage.Increase();

                    return autoridad;

                }
                finally
                {

                    // Runs on success and on exception, so every start event gets a matching
                    // finish event with the elapsed time.
                    stopwatch.Stop();

                    Handle.ElasticOperationFinished?.Invoke(this, new StopwatchEventArgs("SearchService.FindOneAutoridadDelDocumento", stopwatch));
                }

            }
            finally
            {

                // Log runs after the inner finally, and it also runs when the lookup or the
                // endpoint construction throws.
                await usage.Log();

            }
        }

        /// <summary>
        /// Same tenant, usage and timing sequence as FindOneAutoridadDelDocumento, keyed by
        /// numeroCorrelativo and returning a list of IgjAutoridad.
        /// </summary>
        [HttpGet]
        public async Task<List<Peltafen.Compliance.LdiModule.SearchEngines.IgjAutoridad>> GetCorporateMeshPersonas(string numeroCorrelativo)
        {
            var usage = new ServiceUsage(featureChecker, 
                EditionFeatures.DailyEvaluations, EditionFeatures.MonhtlyEvaluations, 
                Messages.DepletedEvaluationsPerDay, Messages.DepletedEvaluationsPerMonth);

            var tenant = await tenantRepository.GetAsync(AbpSession.TenantId.Value);

            try
            {
                var stopwatch = new Stopwatch();

                stopwatch.Start();

                try
                {
                    Handle.ElasticOperationStarted?.Invoke(this, new StopwatchEventArgs("SearchService.GetCorporateMeshPersonas", stopwatch));

                    var elasticSearchService = new ElasticSearchService(await GetExternalEndpointAsync(), tenant.Id);

                    var personas = await elasticSearchService.GetCorporateMeshPersonasAsync(numeroCorrelativo);

                    await usage.Increase();

                    return personas;
                }
                finally
                {
                    stopwatch.Stop();

                    Handle.ElasticOperationFinished?.Invoke(this, new StopwatchEventArgs("SearchService.GetCorporateMeshPersonas", stopwatch));
                }
            }
            finally
            {
                await usage.Log();
            }
        }

        /// <summary>
        /// Same sequence again, keyed by document number and type, returning a list of IgjSociedad.
        /// </summary>
        [HttpGet]
        public async Task<List<Peltafen.Compliance.LdiModule.SearchEngines.IgjSociedad>> GetCorporateMeshSociedades(string numeroDocumento, string tipoDocumento)
        {
            var usage = new ServiceUsage(featureChecker, 
                EditionFeatures.DailyEvaluations, EditionFeatures.MonhtlyEvaluations, 
                Messages.DepletedEvaluationsPerDay, Messages.DepletedEvaluationsPerMonth);

            var tenant = await tenantRepository.GetAsync(AbpSession.TenantId.Value);

            try
            {
                var stopwatch = new Stopwatch();

                stopwatch.Start();

                try
                {
                    Handle.ElasticOperationStarted?.Invoke(this, new StopwatchEventArgs("SearchService.GetCorporateMeshSociedades", stopwatch));

                    var elasticSearchService = new ElasticSearchService(await GetExternalEndpointAsync(), tenant.Id);

                    var sociedades = await elasticSearchService.GetCorporateMeshSociedadesAsync(numeroDocumento, tipoDocumento);

                    await usage.Increase();

                    return sociedades;
                }
                finally
                {
                    stopwatch.Stop();

                    Handle.ElasticOperationFinished?.Invoke(this, new StopwatchEventArgs("SearchService.GetCorporateMeshSociedades", stopwatch));
                }
            }
            finally
            {
                await usage.Log();
            }
        }

        /// <summary>
        /// Unlike the other lookups this one has no usage accounting, no timing events and no
        /// tenant lookup; it only needs the endpoint built from the Gafi settings.
        /// </summary>
        [HttpGet]
        public async Task<Peltafen.Compliance.LdiModule.SearchEngines.GafiSearchResult[]> GetGafiInfo()
        {
            return await new GafiSearchService(await GetExternalEndpointGafiAsync()).GetGafiInfoAsync();
        }

        /// <summary>
        /// Stores a complete evaluation: the user's labels, the Evaluation row, an optional
        /// serialized copy of the input, one EvaluationMatch per match and the mapped bulletins. It
        /// returns the same input object with Id set to the new evaluation id.
        /// </summary>
        [HttpPost]
        public async Task<OnLineEvaluationInput> RegisterEvaluation(OnLineEvaluationInput input)
        {
            if (!AbpSession.TenantId.HasValue)
            {
                throw new UserFriendlyException("The operation requires a tenant identifier.");
            }

            // The concrete context is needed only for the EvaluationClobData set, which is added
            // directly rather than through a repository.
            var dbContext = (ComplianceDbContext)evaluationRepo.GetDbContext();
            var tenantId = AbpSession.TenantId.Value;
            // UserId.Value throws when the session has no user, so the method also requires an
            // authenticated user.
            var userId = AbpSession.UserId.Value;
            // A single timestamp is read so that CreationTime and EvaluatedOn hold the same value.
            var now = Clock.Now;
            // Shared with SaveLabelsAsync to remember which labels this request has already
            // handled, because tags inserted but not yet saved are not seen by the database lookup
            // inside that method.
            var insertedLabels = new List<string>();

            // A null or empty label array skips tag handling; the array is still copied into the
            // evaluation's LabelNames below.
            if (input.LabelNames != null && input.LabelNames.Length > 0)
            {
                await SaveLabelsAsync(insertedLabels, userId, tenantId, input.LabelNames);
            }

            var evaluation = await evaluationRepo.InsertAsync(new Evaluation
            {
                CompanyName = input.CompanyName,
                RelatedItems = input.RelatedItems,
                TenantId = tenantId,
                MinimumRate = input.MinimumRate,
                UserId = userId,
                DeviceId = input.DeviceId,
                TimeZone = input.TimeZone,
                RequesterAddress = input.IpAddress,
                DurationInMilliseconds = input.DurationInMilliseconds,
                CreationTime = now,
                EvaluatedOn = now,
                SearchCriteria = input.SearchCriteria,
                ExactMatching = input.ExactMatching,
                LabelNames = input.LabelNames,
                CacheExpirationYears = input.CacheExpirationYears,
                HostId = input.HostId,
                SearchConfigurationId = input.SearchConfigurationId
            });

            // Saving here gives evaluation.Id its generated value, which the clob row, every match
            // and every bulletin below depend on; without it they would all receive the default
            // id.
            await CurrentUnitOfWork.SaveChangesAsync();

            // The serialized input is kept only when result cache expiration management is
            // switched on in SettingsFacade.
            if (SettingsFacade.CacheExpirationManagement.Management == ResultCacheExpirationManagement.Enabled)
            {

                // ReferenceHandler.Preserve writes $id and $ref metadata, so objects that appear
                // more than once or refer back to each other serialize instead of throwing on a
                // cycle; the converter factory handles JToken values from the input.
                var jsonOptions = new JsonSerializerOptions
                {
                    ReferenceHandler = ReferenceHandler.Preserve,
                    Converters = { new Peltafen.Compliance.Serializations.JTokenJsonConverterFactory() }
                };

                // The clob row reuses the evaluation id as its own Id, which makes it a one-to-one
                // companion of the evaluation rather than a separate sequence.
                dbContext.EvaluationClobData.Add(new EvaluationClobData
                {
                    Id = evaluation.Id,
                    TenantId = tenantId,
                    Data = JsonSerializer.Serialize(input, jsonOptions)
                });

            }

            // AllMatches is enumerated directly, so callers must send a list, even an empty one.
            // These inserts are not saved here; they are flushed by the save in the bulletins
            // branch or by a later save of the unit of work.
            foreach (var m in input.AllMatches)
            {
                // Entry keeps the raw hit serialized with Newtonsoft.Json, while the clob above
                // uses System.Text.Json, so the two stored forms can differ in formatting.
                await evaluationMatchRepo.InsertAsync(new EvaluationMatch
                {
                    EvaluationId = evaluation.Id,
                    Entry = Newtonsoft.Json.JsonConvert.SerializeObject(m.Hit),
                    Address = m.Address,
                    BirthDate = m.BirthDate,
                    BirthPlace = m.BirthPlace,
                    BulletinId = m.BulletinId,
                    Category = m.Category,
                    Code = m.Code,
                    DocumentNumber = m.DocumentNumber,
                    DocumentType = m.DocumentType,
                    EntityType = m.EntityType,
                    EstablishmentDate = m.EstablishmentDate,
                    FullName = m.FullName,
                    Justification = m.Justification,
                    Label = m.Label,
                    Logo = m.Logo,
                    MatchReasons = m.MatchReasons,
                    CategoryIcon = m.CategoryIcon,
                    CurrentUserName = m.CurrentUserName,
                    RelatedItems = m.RelatedItems != null ? m.RelatedItems.ToArray() : null,
                    CurrentUserUtcTime = m.CurrentUserUtcTime,
                    Nationality = m.Nationality,
                    Positions = m.Positions,
                    QueryLabels = m.QueryLabels,
                    Rate = m.Rate,
                    Result = m.Result,
                    Severity = m.Severity,
                    Source = m.Source,
                    SourceId = m.SourceId,
                    SourceUtcTime = m.SourceUtcTime,
                    Customer = m.Customer,
                    CustomerType = m.CustomerType,
                    CreditName = m.CreditName,
                    CreditType = m.CreditType,
                    TributaryId = m.TributaryId,
                    FavoriteTime = m.FavoriteTime,
                    EmailAddress = m.EmailAddress,
                    EntitySource = m.EntitySource,
                    EntitySourceId = m.EntitySourceId,
                    IgjPersonId = m.IgjPersonId,
                    IgjSociedadId = m.IgjSociedadId,
                    IsPep = m.IsPep,
                    LastName = m.LastName,
                    MaternalLastName = m.MaternalLastName,
                    KnownAs = m.KnownAs,
                    TenantId = tenantId,
                    Title = m.Title
                });
            }

            // Without bulletins, BulletinIds stays unset and no second save happens here.
            if (input.AllBulletins != null)
            {
                var evaluationBulletins = new List<EvaluationBulletin>();

                foreach (var bulletin in input.AllBulletins)
                {
                    // ObjectMapper builds the entity from the DTO; EvaluationId and TenantId are
                    // then overwritten so that values from the mapping can never attach the
                    // bulletin to another evaluation or tenant.
                    var evaluationBulletin = ObjectMapper.Map<EvaluationBulletin>(bulletin);

                    evaluationBulletin.EvaluationId = evaluation.Id;
                    evaluationBulletin.TenantId = tenantId;

                    // Insert returns the tracked entity whose Id is filled in by the save below;
                    // collecting it here is what lets the ids be read afterwards.
                    evaluationBulletins.Add(evaluationBulletinRepo.Insert(evaluationBulletin));
                }

                // Saved here so the evaluation can list its bulletins' ids (the detail screen reads them).
                await CurrentUnitOfWork.SaveChangesAsync();
                // The evaluation is still tracked, so assigning BulletinIds after the save marks
                // it changed, and a later save of the unit of work persists the ids.
                evaluation.BulletinIds = evaluationBulletins.Select(x => x.Id).ToArray();
            }

            // Returning the input with the new id lets the caller pass it on to
            // UpdateRegisteredEvaluation or GetCertificate, both of which look the evaluation up
            // by this id.
            input.Id = evaluation.Id;

            return input;
        }

        /// <summary>
        /// Creates a Tag for each label the current user does not already have in this tenant.
        /// Labels are checked in order, and each handled label is added to insertedLabels. Example:
        /// with labels ["A","B","A"] and an empty list, A is queried and recorded, B is queried and
        /// recorded, and the second A is skipped by the Where filter.
        /// </summary>
        private async Task SaveLabelsAsync(List<string> insertedLabels, long userId, int tenantId, string[] labels)
        {
            // Where is evaluated lazily, so the Contains test sees labels added earlier in the
            // same loop; this is what removes duplicates within one array and across repeated
            // calls that share the list.
            foreach (var label in labels.Where(x => !insertedLabels.Contains(x)))
            {
                // The lookup matches on tenant, user and exact label text, so the same label
                // belongs separately to each user, and labels that differ only in case count as
                // different here.
                var existing = await tagRepo.FirstOrDefaultAsync(x => x.TenantId == tenantId && x.UserId == userId && x.Label == label);

                if (existing == null)
                {
                    await tagRepo.InsertAsync(new Tag
                    {
                        Label = label,
                        UserId = userId,
                        TenantId = tenantId,
                    });
                }

                // Recorded even when the tag already existed, so a later occurrence skips the
                // database query.
                insertedLabels.Add(label);
            }
        }

        /// <summary>
        /// Searches bulletins for the given criteria, using the host country list and an optional
        /// region, and counts usage unless nothing was found.
        /// </summary>
        [HttpPost]
        public async Task<SearchBulletinsOutput> SearchBulletins(SearchBulletinsInput input)
        {
            if (AbpSession.TenantId == null)
            {
                throw new UserFriendlyException("Operation requires a tenant context");
            }

            var usage = new ServiceUsage(featureChecker, 
                EditionFeatures.DailyEvaluations, EditionFeatures.MonhtlyEvaluations, 
                Messages.DepletedEvaluationsPerDay, Messages.DepletedEvaluationsPerMonth);

            try
            {
                var stopwatch = new Stopwatch();

                stopwatch.Start();

                try
                {
                    Handle.ElasticOperationStarted?.Invoke(this, new StopwatchEventArgs("BulletinsSearchService.SearchAsync", stopwatch));

                    // The full country list is loaded on every search and handed to
                    // BulletinsSearchService together with the endpoint.
                    var countries = await hostBulletinsCountryRepo.GetAll()
                        .Select(x => new HostBulletinsCountryDto
                        {
                            Description = x.CommonName,
                            Id = x.Id,
                            Code = x.Abbreviation,
                            Name = x.Name
                        })
                        .ToListAsync();

                    var endpoint = await GetExternalEndpointBulletinsAsync();

                    // Region is null when RegionId matches no region, so the search then runs
                    // without a region.
                    var searchTerms = new BulletinsSearchTerms
                    {
                        EvaluationType = input.EvaluationType,
                        Birthdate = input.Birthdate,
                        Labels = input.Labels,
                        Term = input.SearchCriteria,
                        Region = await hostBulletinsCountryRegionRepo.FirstOrDefaultAsync(x => x.Id == input.RegionId)
                    };

                    var bulletinsSearchService = new BulletinsSearchService(endpoint, countries);

                    var result = await bulletinsSearchService.SearchAsync(searchTerms, new SearchBulletinsOutputConverter());

                    // Only the NotFound status leaves the quota untouched; every other status,
                    // including ones that carry no results, counts as one evaluation.
                    if (result.Status != BulletinsSearchStatus.NotFound)
                    {
                        await usage.Increase();
                    }

                    return result;
                }
                finally
                {
                    stopwatch.Stop();

                    Handle.ElasticOperationFinished?.Invoke(this, new StopwatchEventArgs("BulletinsSearchService.SearchAsync", stopwatch));
                }
            }
            finally
            {
                await usage.Log();
            }
        }

        /// <summary>
        /// Appends the matches in the input to an already registered evaluation of the current
        /// tenant. Existing matches are left in place, so sending the same match twice stores it
        /// twice.
        /// </summary>
        [HttpPost]
        public async Task UpdateRegisteredEvaluation(OnLineEvaluationInput input)
        {
            if (!AbpSession.TenantId.HasValue)
            {
                throw new UserFriendlyException("The operation requires a tenant identifier.");
            }

            var tenantId = AbpSession.TenantId.Value;
            var userId = AbpSession.UserId.Value;
            var insertedLabels = new List<string>();

            // Filtering by TenantId as well as Id means an id that belongs to another tenant is
            // reported as not registered.
            var evaluation = await evaluationRepo.FirstOrDefaultAsync(x => x.Id == input.Id && x.TenantId == tenantId);

            if (evaluation == null)
            {
                throw new UserFriendlyException($"The the evaluation with identifier {input.Id} has not been registered.");
            }

            foreach (var m in input.AllMatches)
            {
                // The null-conditional Count yields null when RelatedItems is null, and null > 0
                // is false. When the evaluation-level list is non-empty it replaces each match's
                // own RelatedItems before the copy below.
                if (input.RelatedItems?.Count() > 0)
                  m.RelatedItems = input.RelatedItems;

                // Tag handling is per match, and insertedLabels spans all matches, so a label
                // repeated across matches is looked up once.
                if (m.LabelNames != null && m.LabelNames.Length > 0)
                {
                    await SaveLabelsAsync(insertedLabels, userId, tenantId, m.LabelNames);
                }

                var match = await evaluationMatchRepo.InsertAsync(new EvaluationMatch
                {
                    EvaluationId = evaluation.Id,
                    Entry = Newtonsoft.Json.JsonConvert.SerializeObject(m.Hit),
                    Address = m.Address,
                    BirthDate = m.BirthDate,
                    BirthPlace = m.BirthPlace,
                    BulletinId = m.BulletinId,
                    Category = m.Category,
                    Code = m.Code,
                    DocumentNumber = m.DocumentNumber,
                    DocumentType = m.DocumentType,
                    EntityType = m.EntityType,
                    EstablishmentDate = m.EstablishmentDate,
                    FullName = m.FullName,
                    Justification = m.Justification,
                    Label = m.Label,
                    Logo = m.Logo,
                    MatchReasons = m.MatchReasons,
                    CategoryIcon = m.CategoryIcon,
                    CurrentUserName = m.CurrentUserName,
                    RelatedItems = m.RelatedItems != null ? m.RelatedItems.ToArray() : null,
                    CurrentUserUtcTime = m.CurrentUserUtcTime,
                    Nationality = m.Nationality,
                    Positions = m.Positions,
                    QueryLabels = m.QueryLabels,
                    Rate = m.Rate,
                    Result = m.Result,
                    Severity = m.Severity,
                    Source = m.Source,
                    SourceId = m.SourceId,
                    SourceUtcTime = m.SourceUtcTime,
                    Customer = m.Customer,
                    CustomerType = m.CustomerType,
                    CreditName = m.CreditName,
                    CreditType = m.CreditType,
                    TributaryId = m.TributaryId,
                    FavoriteTime = m.FavoriteTime,
                    EmailAddress = m.EmailAddress,
                    EntitySource = m.EntitySource,
                    EntitySourceId = m.EntitySourceId,
                    IgjPersonId = m.IgjPersonId,
                    IgjSociedadId = m.IgjSociedadId,
                    IsPep = m.IsPep,
                    KnownAs = m.KnownAs,
                    MaternalLastName = m.MaternalLastName,
                    LastName = m.LastName,
                    TenantId = tenantId,
                    Title = m.Title
                });

                // Saving inside the loop gives each match its id right away, at the cost of one
                // round trip per match.
                await CurrentUnitOfWork.SaveChangesAsync();

                // The method returns nothing, so these ids reach only code holding the same input
                // instance.
                m.Id = match.Id;
            }
        }


        /// <summary>
        /// Same tenant, usage and timing sequence as the other ElasticSearchService lookups; the
        /// whole input goes to SearchSourcesAsync, and usage is counted once per call whatever the
        /// number of results.
        /// </summary>
        [HttpPost]
        public async Task<SearchSourcesOutput> SearchSources(SearchSourcesInput input)
        {
            var usage = new ServiceUsage(featureChecker, 
                EditionFeatures.DailyEvaluations, EditionFeatures.MonhtlyEvaluations, 
                Messages.DepletedEvaluationsPerDay, Messages.DepletedEvaluationsPerMonth);

            var tenant = await tenantRepository.GetAsync(AbpSession.TenantId.Value);

            try
            {
                var stopwatch = new Stopwatch();

                stopwatch.Start();

                try
                {
                    Handle.ElasticOperationStarted?.Invoke(this, new StopwatchEventArgs("SearchService.SearchSources", stopwatch));

                    var elasticSearchService = new ElasticSearchService(await GetExternalEndpointAsync(), tenant.Id);

                    var result = await elasticSearchService.SearchSourcesAsync(input);

                    await usage.Increase();

                    return result;
                }
                finally
                {
                    stopwatch.Stop();

                    Handle.ElasticOperationFinished?.Invoke(this, new StopwatchEventArgs("SearchService.SearchSources", stopwatch));
                }
            }
            finally
            {
                await usage.Log();
            }
        }

        /// <summary>
        /// Same sequence as SearchSources, calling SearchSourcesForRelatedItemsAsync with the
        /// related-items input.
        /// </summary>
        [HttpPost]
        public async Task<SearchSourcesOutput> SearchSourcesForRelatedItems(SearchSourcesForRelatedItemsInput input)
        {
            var usage = new ServiceUsage(featureChecker, 
                EditionFeatures.DailyEvaluations, EditionFeatures.MonhtlyEvaluations, 
                Messages.DepletedEvaluationsPerDay, Messages.DepletedEvaluationsPerMonth);

            var tenant = await tenantRepository.GetAsync(AbpSession.TenantId.Value);

            try
            {
                var stopwatch = new Stopwatch();

                stopwatch.Start();

                try
                {
                    Handle.ElasticOperationStarted?.Invoke(this, new StopwatchEventArgs("SearchService.SearchSourcesForRelatedItems", stopwatch));

                    var elasticSearchService = new ElasticSearchService(await GetExternalEndpointAsync(), tenant.Id);

                    var result = await elasticSearchService.SearchSourcesForRelatedItemsAsync(input);

                    await usage.Increase();

                    return result;
                }
                finally
                {
                    stopwatch.Stop();

                    Handle.ElasticOperationFinished?.Invoke(this, new StopwatchEventArgs("SearchService.SearchSourcesForRelatedItems", stopwatch));
                }
            }
            finally
            {
                await usage.Log();
            }

        }

        /// <summary>
        /// Builds a plain text PDF certificate for a stored evaluation: six header lines, then one
        /// line per match with the source shown by its friendly name when one is known. The PDF is
        /// cached and the returned FileDto carries the cache token.
        /// </summary>
        [HttpPost]
        public async Task<Peltafen.Compliance.Dto.FileDto> GetCertificate(CertificateInput input)
        {
            // The ! operator only silences the nullable warning; Value still throws when there is
            // no tenant.
            var tenantId = AbpSession.TenantId!.Value;

            var evaluation = await evaluationRepo.FirstOrDefaultAsync(x => x.Id == input.Id && x.TenantId == tenantId);

            if (evaluation == null)
            {
                throw new UserFriendlyException($"The the evaluation with identifier {input.Id} has not been registered.");
            }

            // All matches of the evaluation are loaded, including those appended later by
            // UpdateRegisteredEvaluation.
            var matches = await evaluationMatchRepo.GetAll()
                .Where(x => x.EvaluationId == evaluation.Id)
                .ToListAsync();

            // Host sources come from the host database context, not the tenant one, and only name
            // and friendly name are projected because nothing else is printed.
            var sources = await (await hostDbContextProvider.GetDbContextAsync())
                .HostSources
                .Select(x => new HostSourceDto
                {
                    SourceName = x.SourceName,
                    FriendlyName = x.FriendlyName
                })
                .ToListAsync();

            var lines = new List<string>
            {
                $"Evaluation: {evaluation.Id}",
                $"Date: {evaluation.CreationTime}",
                $"Company: {evaluation.CompanyName}",
                $"Search criteria: {evaluation.SearchCriteria}",
                $"Minimum rate: {evaluation.MinimumRate}",
                $"Matches: {matches.Count}"
            };

            foreach (var match in matches)
            {
                // Source names are compared case-insensitively. Example: a match with Source "abc"
                // uses the FriendlyName of host source "ABC"; with no such source, the raw Source
                // value is printed instead.
                var source = sources.FirstOrDefault(x => string.Equals(x.SourceName, match.Source, StringComparison.OrdinalIgnoreCase));

                lines.Add($"{match.FullName} | {match.DocumentType} {match.DocumentNumber} | {source?.FriendlyName ?? match.Source} | {match.Rate} | {match.Result}");
            }

            var file = new Peltafen.Compliance.Dto.FileDto($"certificate-{evaluation.Id}.pdf", "application/pdf");

            // The bytes are kept under the FileDto token; the caller receives only the descriptor.
            tempFileCacheManager.SetFile(file.FileToken, CreatePdf(lines));

            return file;
        }

        /// <summary>
        /// Renders the evaluation as it is on screen, straight from the input without any database
        /// access, so it also works before RegisterEvaluation has run. The work is synchronous, and
        /// Task.FromResult only fits the asynchronous signature.
        /// </summary>
        [HttpPost]
        public Task<Peltafen.Compliance.Dto.FileDto> GetScreenDataAsPdf(OnLineEvaluationInput input)
        {
            var lines = new List<string>
            {
                $"Company: {input.CompanyName}",
                $"Search criteria: {input.SearchCriteria}",
                $"Minimum rate: {input.MinimumRate}"
            };

            // Unlike RegisterEvaluation, a null AllMatches is accepted here and gives a PDF with
            // only the three header lines.
            if (input.AllMatches != null)
            {
                foreach (var m in input.AllMatches)
                {
                    // Source is printed as received; no friendly-name lookup happens here, unlike
                    // GetCertificate.
                    lines.Add($"{m.FullName} | {m.DocumentType} {m.DocumentNumber} | {m.Source} | {m.Rate} | {m.Result}");
                }
            }

            var file = new Peltafen.Compliance.Dto.FileDto("evaluation.pdf", "application/pdf");

            tempFileCacheManager.SetFile(file.FileToken, CreatePdf(lines));

            return Task.FromResult(file);
        }

        /// <summary>
        /// Writes each string as one line of 10-point text, 40 units from the left edge, starting
        /// 40 units below the top of the page and stepping down 14 units per line. A new page
        /// starts when the next line would fall below 40. Example: on a page with top 842 the first
        /// line sits at 802, and the fifty-fifth sits at 46; the next position, 32, starts a new
        /// page, giving 55 lines per page.
        /// </summary>
        private static byte[] CreatePdf(IEnumerable<string> lines)
        {
            using (var stream = new MemoryStream())
            {
                using (var document = new PdfDocument(new PdfWriter(stream)))
                {
                    // Names and criteria may be Korean: NanumGothic instead of the default Helvetica.
                    var font = Resource.NanumGothic;
                    // A null canvas marks that no page exists yet, so the first line always opens
                    // one.
                    PdfCanvas canvas = null;
                    float top = 0;

                    foreach (var line in lines)
                    {
                        if (canvas == null || top < 40)
                        {
                            // Closes the open text object on the page being left; BeginText and
                            // EndText must pair on each canvas.
                            canvas?.EndText();

                            var page = document.AddNewPage();

                            canvas = new PdfCanvas(page);
                            // BeginText opens a text object that stays open for every line on this
                            // page, which is why SetTextMatrix alone positions each line.
                            canvas.BeginText().SetFontAndSize(font, 10);

                            top = page.GetPageSize().GetTop() - 40;
                        }

                        canvas.SetTextMatrix(40, top);
                        // A null entry is drawn as an empty line and still takes up its 14 units.
                        canvas.ShowText(line ?? string.Empty);

                        top -= 14;
                    }

                    // Closes the text object of the last page; when there were no lines at all,
                    // canvas is still null and this does nothing.
                    canvas?.EndText();
                }

                // Read only after the document's using block, because disposing the PdfDocument
                // finishes writing the file into the stream; MemoryStream.ToArray still works
                // after the stream has been closed.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Collects everything the advanced search screen needs: host sources sorted by Order, the
        /// tenant's search configuration options checked against those sources, and the bulletin
        /// terms and countries.
        /// </summary>
        public async Task<AdvancedSearchViewModel> GetAdvancedSearchOptions()
        {
            var sources = await (await hostDbContextProvider.GetDbContextAsync())
                .HostSources
                .Select(x => new HostSource
                {
                    Id = x.Id,
                    SourceName = x.SourceName,
                    FriendlyName = x.FriendlyName,
                    Label = x.Label,
                    Order = x.Order,
                    Enabled = x.Enabled
                })
                .OrderBy(x => x.Order)
                .ToListAsync();
            
            // The sources are passed on so that each configuration can be checked against which of
            // them are enabled.
            var searchConfigurations = await GetSearchConfigurationOptionsAsync(AbpSession.TenantId!.Value, sources);

            var terms = await hostBulletinsTermRepo.GetAll()
                .Select(x => new HostBulletinsTermDto
                {
                    Id = x.Id,
                    Description = x.Description,
                    Name = x.Name
                })
                .ToListAsync();

            var countries = await hostBulletinsCountryRepo.GetAll()
                .Select(x => new HostBulletinsCountryDto
                {
                    Description = x.CommonName,
                    Id = x.Id,
                    Code = x.Abbreviation,
                    Name = x.Name
                })
                .ToListAsync();

            return new AdvancedSearchViewModel
            {
                Countries = countries,
                HostSources = sources,
                SearchConfigurations = searchConfigurations,
                Terms = terms
            };
        }

        /// <summary>
        /// Returns the regions of one country; an unknown country id gives an empty list.
        /// </summary>
        [HttpGet]
        public async Task<List<HostBulletinsCountryRegionDto>> GetRegionsOfCountry(int countryId)
        {
            return await hostBulletinsCountryRegionRepo.GetAll()
                .Where(x => x.CountryId == countryId)
                .Select(x => new HostBulletinsCountryRegionDto
                {
                    Id = x.Id,
                    CountryId = x.CountryId,
                    Name = x.Name,
                    Code = x.Code
                })
                .ToListAsync();
        }

        /// <summary>
        /// Turns the tenant's enabled search configurations into options, marking an option as
        /// disabled when none of the sources it references is enabled. Example: with mapping keys A
        /// (urls "A;C") and B (urls "B"), where A is enabled and B is disabled, the Intersection
        /// operator drops B, giving IsEnabled true and no disabled sources; other operators keep
        /// both, giving IsEnabled true and DisabledSources [B].
        /// </summary>
        private async Task<List<SearchConfigurationOption>> GetSearchConfigurationOptionsAsync(int tenantId, List<HostSource> availableSources)
        {
            var configurations = await searchConfigurationRepo.GetAll()
                .Where(x => x.TenantId == tenantId && x.Enabled == true)
                .ToListAsync();

            return configurations
                .Select(searchConfig =>
                {
                    // A configuration without a source mapping is offered as is, without checking
                    // any sources, and its DisabledSources stays at its default value.
                    if (string.IsNullOrWhiteSpace(searchConfig.SourceMapping))
                    {
                        return new SearchConfigurationOption { Value = searchConfig.Id, IsEnabled = searchConfig.Enabled };
                    }

                    var configuration = new Configuration();

                    //Multisource feature.
                    configuration.FromJson(searchConfig.SourceMapping);

                    // Each Urls entry becomes one SourceMapping, with the entry key as the source
                    // name and the value as the URL list.
                    var mappings = configuration.Urls
                        .Select(configEntry => new SourceMapping { SourceName = configEntry.Key, SourceUrls = configEntry.Value });

                    if (configuration.Operator == MappingOperator.Intersection)
                    {
                        mappings = mappings.Where(mapping =>
                        {
                            // RemoveEmptyEntries drops the blanks left by doubled or trailing
                            // separators, so "A;;B;" gives ["A","B"].
                            var urls = mapping.SourceUrls.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                            // Under Intersection a mapping survives only if its URL list names at
                            // least one enabled available source, compared case-insensitively.
                            return availableSources.Any(availabeSource => availabeSource.Enabled && urls.Contains(availabeSource.SourceName, StringComparer.OrdinalIgnoreCase));
                        });
                    }

                    //Which available sources are referenced by the configuration.
                    var sources = availableSources.Where(source => mappings.Any(mapping => mapping.SourceName.Equals(source.SourceName, StringComparison.OrdinalIgnoreCase)));

                    // sources is a deferred query and runs once for IsEnabled and once more for
                    // DisabledSources; both read the same in-memory lists, so they agree.
                    return new SearchConfigurationOption()
                    {
                        Value = searchConfig.Id,
                        IsEnabled = searchConfig.Enabled && sources.Any(source => source.Enabled),
                        DisabledSources = sources.Where(source => source.Enabled == false).ToArray()
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Builds the search screen defaults for the current tenant and, when cache expiration
        /// management is on, fills them in from a stored evaluation. This method reads the flag
        /// through SettingManager, while RegisterEvaluation reads SettingsFacade.
        /// </summary>
        public async Task<SearchViewModel> GetSearchSettings(long evaluationId)
        {
            var model = new SearchViewModel
            {
                TenantId = AbpSession.TenantId!.Value,
                MaxResultCount = 20
            };

            if (await SettingManager.GetSettingValueAsync<bool>(ComplianceSettings.Ldi.CacheExpirationManagement))
            {
                // An evaluation id that does not exist, or that belongs to another tenant, leaves
                // the defaults untouched.
                var evaluation = await evaluationRepo.FirstOrDefaultAsync(x => x.Id == evaluationId && x.TenantId == model.TenantId);

                if (evaluation != null)
                {
                    // The FullName field of the screen is filled from the evaluation's
                    // QueryLabels.
                    model.FullName = evaluation.QueryLabels;
                    model.DocumentType = evaluation.DocumentType;
                    model.DocumentNumber = evaluation.DocumentNumber;
                    model.ExactMatching = evaluation.ExactMatching;
                    model.MinimumRate = evaluation.MinimumRate;
                    model.NationalityId = evaluation.NationalityId;                    
                    model.Gender = evaluation.Gender;
                    model.FullAddress = evaluation.FullAddress;
                    model.FiscalId = evaluation.FiscalId;
                    model.RowsNumber = evaluation.RowsNumber;
                    model.RowsNumberPEP = evaluation.RowsNumberPEP;
                    model.NationalityText = evaluation.NationalityText;
                }
            }

            // Set after the prefill, so ExactMatching is 0 whatever the stored evaluation held.
            model.ExactMatching = 0;
            model.IsTaxIdVisible = IsVisibleComponent(ComplianceSettings.Components.ShowTaxId);
            return model;
        }

        /// <summary>
        /// Returns only the tags of the current user within the current tenant, as created by
        /// SaveLabelsAsync.
        /// </summary>
        public async Task<TagDto[]> GetUserTags()
        {
            var tags = await tagRepo.GetAll()
                .Where(x => x.TenantId == AbpSession.TenantId && x.UserId == AbpSession.UserId)
                .ToListAsync();

            return ObjectMapper.Map<TagDto[]>(tags);
        }

        /// <summary>
        /// Looks up fiscal information for a tax id through the endpoint built from the
        /// PackArgentina settings, with the usual usage and timing sequence. The service is built
        /// inside the outer try, so a settings parse error still reaches Log.
        /// </summary>
        [HttpGet]
        public async Task<InformacionFiscalOutput> GetInformacionFiscal(string idTributaria)
        {
            var usage = new ServiceUsage(featureChecker, 
                EditionFeatures.DailyEvaluations, EditionFeatures.MonhtlyEvaluations, 
                Messages.DepletedEvaluationsPerDay, Messages.DepletedEvaluationsPerMonth);

            try
            {
                var informacionFiscalSearchService = new InformacionFiscalSearchService(await GetExternalEndpointHostAsync());
                // The output wrapper is created before timing starts and returned after the inner
                // finally, so it is returned only when the lookup did not throw.
                var result = new InformacionFiscalOutput();

                var stopwatch = new Stopwatch();

                stopwatch.Start();

                try
                {
                    Handle.ElasticOperationStarted?.Invoke(this, new StopwatchEventArgs("InformacionFiscalSearchService.BuscarInformacionFiscal", stopwatch));

                    result.Data = await informacionFiscalSearchService.GetInformacionFiscalAsync(idTributaria);

                    await usage.Increase();
                }
                finally
                {
                    stopwatch.Stop();

                    Handle.ElasticOperationFinished?.Invoke(this, new StopwatchEventArgs("InformacionFiscalSearchService.BuscarInformacionFiscal", stopwatch));
                }

                return result;

            }
            finally
            {
                await usage.Log();

            }
        }

        /// <summary>
        /// Builds the endpoint from the PackArgentina settings. Boolean.Parse accepts "true" or
        /// "false" in any case and throws on other text, and Int32.Parse throws on a non-numeric
        /// port. This endpoint serves GetInformacionFiscal, GetMoreInformation and the Host part of
        /// GetExternalEndpointAsync.
        /// </summary>
        private async Task<ExternalServiceEndpoint> GetExternalEndpointHostAsync()
        {
            var host = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentina.HostKey);
            var use_ssl = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentina.UseSSL);
            var port = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentina.PortKey);
            var path = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentina.PathKey);

            return new ExternalServiceEndpoint
            {
                Host = host,
                UseSSL = Boolean.Parse(use_ssl),
                Port = Int32.Parse(port),
                Path = path,
                Username = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentina.Username),
                Password = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentina.Password)
            };
        }

        /// <summary>
        /// Same construction as GetExternalEndpointHostAsync, reading the Bulletins settings; used
        /// only by SearchBulletins.
        /// </summary>
        private async Task<ExternalServiceEndpoint> GetExternalEndpointBulletinsAsync()
        {
            var host = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.Bulletins.HostKey);
            var use_ssl = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.Bulletins.UseSSL);
            var port = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.Bulletins.PortKey);
            var path = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.Bulletins.PathKey);

            return new ExternalServiceEndpoint
            {
                Host = host,
                UseSSL = Boolean.Parse(use_ssl),
                Port = Int32.Parse(port),
                Path = path,
                Username = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.Bulletins.Username),
                Password = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.Bulletins.Password)
            };
        }

        /// <summary>
        /// Only host, SSL and path are read for this endpoint. Port stays at the type's default.
        /// </summary>
        private async Task<ExternalServiceEndpoint> GetExternalEndpointGafiAsync()
        {
            // Only the host, SSL flag, path and credentials are read here, so a bad SSL value is
            // the only parse failure possible for this endpoint.
            var host = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.Gafi.HostKey);
            var use_ssl = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.Gafi.UseSSL);
            var path = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.Gafi.PathKey);

            return new ExternalServiceEndpoint
            {
                Host = host,
                UseSSL = Boolean.Parse(use_ssl),
                Path = path,
                Username = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.Gafi.Username),
                Password = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.Gafi.Password)
            };
        }

        /// <summary>
        /// Builds the endpoint from the PackArgentinaDC settings, used only by GetPackArgentinaDC;
        /// all six values are read before any parsing, so a parse error occurs after every setting
        /// read.
        /// </summary>
        private async Task<ExternalServiceEndpoint> GetExternalEndpointPackArgentinaDCAuthAsync()
        {
            var host = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentinaDC.HostKey);
            var use_ssl = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentinaDC.UseSSL);
            var port = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentinaDC.PortKey);
            var path = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentinaDC.PathKey);
            var username = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentinaDC.Username);
            var password = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentinaDC.Password);

            var settings = new ExternalServiceEndpoint();
            settings.Host = host;
            settings.UseSSL = Boolean.Parse(use_ssl);
            settings.Port = Int32.Parse(port);
            settings.Path = path;
            settings.Username = username;
            settings.Password = password;

            return settings;
        }

        /// <summary>
        /// Same construction as the DC endpoint, reading the PackArgentinaSO settings; used only by
        /// GetPackArgentinaSO.
        /// </summary>
        private async Task<ExternalServiceEndpoint> GetExternalEndpointPackArgentinaSOAuthAsync()
        {
            var host = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentinaSO.HostKey);
            var use_ssl = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentinaSO.UseSSL);
            var port = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentinaSO.PortKey);
            var path = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentinaSO.PathKey);
            var username = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentinaSO.Username);
            var password = await SettingManager.GetSettingValueAsync(ComplianceSettings.PackArgentinaSO.Password);

            var settings = new ExternalServiceEndpoint();
            settings.Host = host;
            settings.UseSSL = Boolean.Parse(use_ssl);
            settings.Port = Int32.Parse(port);
            settings.Path = path;
            settings.Username = username;
            settings.Password = password;

            return settings;
        }

        /// <summary>
        /// Queries the SO service for one identification and reduces the answer to a single mapped
        /// PackArgentinaSODto taken from the first returned row. An empty response makes Data[0]
        /// throw, so such a call fails, is not counted, and is still logged.
        /// </summary>
        [HttpGet]
        public async Task<PackArgentinaSOOutput> GetPackArgentinaSO(string identificacion)
        {

            var usage = new ServiceUsage(featureChecker, 
                EditionFeatures.DailyEvaluations, EditionFeatures.MonhtlyEvaluations, 
                Messages.DepletedEvaluationsPerDay, Messages.DepletedEvaluationsPerMonth);

            try
            {
                var stopwatch = new Stopwatch();

                stopwatch.Start();

                try
                {
                    Handle.ElasticOperationStarted?.Invoke(this, new StopwatchEventArgs("PackArgentinaSOSearchService.GetInformation", stopwatch));

                    var packArgentinaSOSearchService = new PackArgentinaSOSearchService(await GetExternalEndpointPackArgentinaSOAuthAsync());
                    var result = new PackArgentinaSOOutput();
                    var dto = new PackArgentinaSODto();
                    // Data first holds the raw rows from the service and is then replaced by the
                    // single mapped dto, so any rows after the first are discarded.
                    result.Data = await packArgentinaSOSearchService.GetPackArgentinaSOAsync(identificacion);

                    dto.bulletinId = result.Data[0].id_base;
                    dto.code = result.Data[0].codigo;
                    dto.customerType = result.Data[0].tipo;
                    dto.documentType = result.Data[0].tipo_documento;
                    dto.documentNumber = result.Data[0].identificacion;
                    dto.address = result.Data[0].direccion;
                    dto.nationality = result.Data[0].nacionalidad;
                    // The fields valor1, valor3 and valor4 become customer, creditName and
                    // creditType; valor2 is not used.
                    dto.customer = result.Data[0].valor1;
                    dto.creditName = result.Data[0].valor3;
                    dto.creditType = result.Data[0].valor4;
                    dto.birthDate = result.Data[0].fecha_nacimiento;
                    dto.birthPlace = result.Data[0].lugar_nacimiento;
                    dto.category = result.Data[0].sexo;
                    dto.rate = result.Data[0].score;

                    // The response always carries exactly one element, built from the first row
                    // only.
                    result.Data = new PackArgentinaSODto[1] { dto };

                    await usage.Increase();

                    return result;

                }
                finally
                {

                    stopwatch.Stop();

                    Handle.ElasticOperationFinished?.Invoke(this, new StopwatchEventArgs("PackArgentinaSOSearchService.GetInformation", stopwatch));
                }

            }
            finally
            {
                await usage.Log();

            }
        }

        /// <summary>
        /// Queries the DC service and maps the first returned row into a single PackArgentinaDCDto.
        /// The service method is chosen from tipo_documento and sexo, and an empty response throws
        /// on Data[0] before usage is counted.
        /// </summary>
        [HttpGet]
        public async Task<PackArgentinaDCOutput> GetPackArgentinaDC(string tipo_documento, string identificacion, string sexo)
        {

            var usage = new ServiceUsage(featureChecker, 
                EditionFeatures.DailyEvaluations, EditionFeatures.MonhtlyEvaluations, 
                Messages.DepletedEvaluationsPerDay, Messages.DepletedEvaluationsPerMonth);

            try
            {

            var stopwatch = new Stopwatch();

            stopwatch.Start();

            try
            {
                    Handle.ElasticOperationStarted?.Invoke(this, new StopwatchEventArgs("PackArgentinaDCSearchService.GetInformation", stopwatch));

                    var packArgentinaDCSearchService = new PackArgentinaDCSearchService(await GetExternalEndpointPackArgentinaDCAuthAsync());
                    var result = new PackArgentinaDCOutput();
                    var dto = new PackArgentinaDCDto();

                    // The comparison is ordinal and case-sensitive: "DNI" with sexo "M" calls the
                    // method that takes sexo, while "dni", a CUIT type, or an empty sexo call the
                    // CUIT/CUIL method. A null sexo is not equal to "", so "DNI" with null still
                    // takes the first branch.
                    if (tipo_documento == "DNI" && sexo != "")
                    {
                        result.Data = await packArgentinaDCSearchService.GetPackArgentinaDCAsync(tipo_documento, identificacion, sexo);
                        {
                        // Both branches copy the same fields from the first row, so the only
                        // difference between them is which service method produced Data.
                        dto.customer = result.Data[0].cliente;
                        dto.customerType = result.Data[0].tipo_cliente;
                        dto.documentType = result.Data[0].tipo_documento;
                        dto.documentNumber = result.Data[0].identificacion;
                        dto.address = result.Data[0].direccion;
                        dto.creditName = result.Data[0].nombre_cupo;
                        dto.creditType = result.Data[0].tipo_cupo;
                        dto.tributaryId = result.Data[0].id_tributario;
                        dto.birthDate = result.Data[0].fecha_nacimiento;
                        dto.category = result.Data[0].sexo;
                        dto.rate = result.Data[0].score;
                    }
                    }
                    else
                    {
                        result.Data = await packArgentinaDCSearchService.GetPackArgentinaDCCuitCuilAsync(tipo_documento, identificacion);
                        {
                        dto.customer = result.Data[0].cliente;
                        dto.customerType = result.Data[0].tipo_cliente;
                        dto.documentType = result.Data[0].tipo_documento;
                        dto.documentNumber = result.Data[0].identificacion;
                        dto.address = result.Data[0].direccion;
                        dto.creditName = result.Data[0].nombre_cupo;
                        dto.creditType = result.Data[0].tipo_cupo;
                        dto.tributaryId = result.Data[0].id_tributario;
                        dto.birthDate = result.Data[0].fecha_nacimiento;
                        dto.category = result.Data[0].sexo;
                        dto.rate = result.Data[0].score;
                    }
                    }

                    // As in GetPackArgentinaSO, the raw rows are replaced by the one mapped dto.
                    result.Data = new PackArgentinaDCDto[1] { dto };

                    await usage.Increase();

                    return result;

                }
            finally
            {

                stopwatch.Stop();

                    Handle.ElasticOperationFinished?.Invoke(this, new StopwatchEventArgs("PackArgentinaDCSearchService.GetInformation", stopwatch));
                }

            }
            finally
            {
                await usage.Log();

            }
        }

        /// <summary>
        /// Fetches extra details for one code and source through the host endpoint, then fills the
        /// English-named fields from the Spanish-named ones before returning the dto as a
        /// one-element array.
        /// </summary>
        [HttpGet]
        public async Task<MoreInformationOutput> GetMoreInformation(string codigo, string fuente)
        {
            if (AbpSession.TenantId == null)
            {
                throw new UserFriendlyException("Operation requires a tenant context");
            }

            var usage = new ServiceUsage(featureChecker, 
                EditionFeatures.DailyEvaluations, EditionFeatures.MonhtlyEvaluations, 
                Messages.DepletedEvaluationsPerDay, Messages.DepletedEvaluationsPerMonth);

            try
            {

                var moreInformationSearchService = new MoreInformationSearchService(await GetExternalEndpointHostAsync(), AbpSession.TenantId.Value);
                var result = new MoreInformationOutput();

                var stopwatch = new Stopwatch();

                stopwatch.Start();

                try
                {
                    Handle.ElasticOperationStarted?.Invoke(this, new StopwatchEventArgs("MoreInformationSearchService.GetMoreInfo", stopwatch));

                    var dto = await moreInformationSearchService.GetMoreInformationAsync(codigo, fuente);

                    // Empty strings replace null so the caller receives empty fields instead of
                    // nulls; idDataSource and documentSourceId both come from
                    // documentoiddatasource.
                    dto.idDataSource = dto.documentoiddatasource ?? "";
                    dto.documentSource = dto.documentoorigen ?? "";
                    dto.documentSourceId = dto.documentoiddatasource ?? "";
                    dto.labels = dto.etiquetas ?? "";
                    // sourceId is copied from bulletinId without a null fallback.
                    dto.sourceId = dto.bulletinId;

                    result.Data = new MoreInformationDto[1] { dto };

                    await usage.Increase();
                }
                finally
                {
                    stopwatch.Stop();

                    Handle.ElasticOperationFinished?.Invoke(this, new StopwatchEventArgs("MoreInformationSearchService.GetMoreInfo", stopwatch));
                }

                // Returned after the inner finally, so timing is reported before the caller
                // receives the result.
                return result;

            }
            finally
            {
                await usage.Log();

            }
        }

        /// <summary>
        /// Returns the history of one group from ElasticSearchService as an array, following the
        /// same tenant, usage and timing sequence.
        /// </summary>
        [HttpGet]
        public async Task<MoreInformationHistoryOutput> GetMoreInformationHistory(string grupoId)
        {
            if (AbpSession.TenantId == null)
            {
                throw new UserFriendlyException("Operation requires a tenant context");
            }

            var usage = new ServiceUsage(featureChecker, 
                EditionFeatures.DailyEvaluations, EditionFeatures.MonhtlyEvaluations, 
                Messages.DepletedEvaluationsPerDay, Messages.DepletedEvaluationsPerMonth);

            var tenant = await tenantRepository.GetAsync(AbpSession.TenantId.Value);

            try
            {
                // Unlike the earlier ElasticSearchService lookups, the service is built inside the
                // outer try, so endpoint setting errors here still reach Log.
                var elasticSearchService = new ElasticSearchService(await GetExternalEndpointAsync(), tenant.Id);

                var result = new MoreInformationHistoryOutput();

                var stopwatch = new Stopwatch();

                stopwatch.Start();

                try
                {
                    Handle.ElasticOperationStarted?.Invoke(this, new StopwatchEventArgs("ElasticSearchService.GetMoreInfoHistoryAsync", stopwatch));

                    result.Data = (await elasticSearchService.GetMoreInformationHistoryAsync(grupoId)).ToArray();

                    await usage.Increase();

                    return result;
                }
                finally
                {
                    stopwatch.Stop();

                    Handle.ElasticOperationFinished?.Invoke(this, new StopwatchEventArgs("ElasticSearchService.GetMoreInfoHistoryAsync", stopwatch));
                }
            }
            finally
            {
                await usage.Log();

            }
        }

        /// <summary>
        /// Builds the corporate endpoint from the ElasticSearch settings: the same host, port, SSL
        /// flag and API key as the main endpoint, but with the related-items path and the IGJ
        /// index.
        /// </summary>
        private async Task<ExternalServiceEndpoint> GetExternalEndpointCorporateAsync()
        {
            var host = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.ElasticSearch.HostKey);
            var useSSL = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.ElasticSearch.UseSSL);
            var port = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.ElasticSearch.PortKey);
            var path = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.ElasticSearch.PathKeyRelatedItems);
            var apiKeyName = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.ElasticSearch.ApiKeyName);
            var apiKeyValue = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.ElasticSearch.ApiKeyValue);
            var databaseIGJ = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.ElasticSearch.DatabaseKeyIGJ);

            var settings = new ExternalServiceEndpoint();
            settings.Host = host;
            settings.Port = Int32.Parse(port);
            settings.Path = path;
            settings.ApiKeyName = apiKeyName;
            settings.ApiKeyValue = apiKeyValue;
            settings.Index = databaseIGJ;
            settings.UseSSL = Boolean.Parse(useSSL);

            return settings;
        }

        /// <summary>
        /// Gathers the search timeouts, the all-fields feature flag and three endpoints into one
        /// settings object for ElasticSearchService. Each call reads about twenty settings, so
        /// every lookup method above pays this cost per request.
        /// </summary>
        private async Task<Peltafen.Compliance.LdiModule.Settings.ElasticSeachSettings> GetExternalEndpointAsync()
        {
            var elasticSeachSettings = new Peltafen.Compliance.LdiModule.Settings.ElasticSeachSettings();

            var searchTimeout = await SettingsFacade.ExecutionSettings.SearchTimeout.Get();

            var showTimeout = await SettingsFacade.ExecutionSettings.ShowTimeout.Get();

            // A feature of the tenant's edition, so two tenants can search with different field
            // coverage against the same endpoints.
            var useAllFields = await featureChecker.IsEnabledAsync("App.Ldi.SearchWithAllFields");

            elasticSeachSettings.TimeMatchAll = searchTimeout;
            elasticSeachSettings.TimeShow = showTimeout;
            elasticSeachSettings.UseAllFields = useAllFields;
            // UseRegex is fixed to false here and is not taken from any setting.
            elasticSeachSettings.UseRegex = false;

            elasticSeachSettings.Corporate = await GetExternalEndpointCorporateAsync();

            // The Host member uses the PackArgentina endpoint, the same one GetInformacionFiscal
            // uses.
            elasticSeachSettings.Host = await GetExternalEndpointHostAsync();

            elasticSeachSettings.Main = await GetExternalEndpointMainAsync();

            return elasticSeachSettings;
        }

        /// <summary>
        /// Main endpoint: it shares the host, port, SSL flag and API key settings with the
        /// corporate endpoint and differs only in the search path and the main index.
        /// </summary>
        private async Task<ExternalServiceEndpoint> GetExternalEndpointMainAsync()
        {
            var host = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.ElasticSearch.HostKey);
            var useSSL = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.ElasticSearch.UseSSL);
            var port = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.ElasticSearch.PortKey);
            var path = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.ElasticSearch.PathKeySearch);
            var apiKeyName = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.ElasticSearch.ApiKeyName);
            var apiKeyValue = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.ElasticSearch.ApiKeyValue);
            var database = await SettingManager.GetSettingValueAsync(ComplianceSettings.Ldi.ElasticSearch.DatabaseKey);

            var settings = new ExternalServiceEndpoint();
            settings.Host = host;
            settings.Port = Int32.Parse(port);
            settings.Path = path;
            settings.Index = database;
            settings.ApiKeyName = apiKeyName;
            settings.ApiKeyValue = apiKeyValue;
            settings.UseSSL = Boolean.Parse(useSSL);

            return settings;
        }
    }
}
