/*
 * Serves two tenant-side HTTP GET endpoints, antecedentes-penales and procesos-judiciales, that
 * run an Ecuador pack search for an identification number and charge the caller's credit wallet.
 * Each action first reads a tenant-filter flag in a short unit of work, which chooses between two
 * paths. Both paths follow the same steps. They find the external service endpoint by a fixed
 * slug, compare the wallet balance with the per-use price and run the search. They then log a
 * ServiceUsage inside an ExternalServiceTransaction inside an LdiTransaction, deduct the credits
 * and save the repository. Both paths need HttpContext.Items["APIKey"] to hold an ApiKeyUsage for
 * the current request.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Abp.Domain.Uow;
using Abp.Authorization;
using Abp.Dependency;
using Abp.Web.Models;
using Abp.MultiTenancy;
using Castle.Core.Logging;
using Abp;
using Abp.Localization;
using Abp.Runtime.Caching;
using System;
using Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador;
using Peltafen.Compliance.LdiModule;
using Peltafen.Compliance.LdiModule.SearchEngines.SettingsModels;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.SettingsModels;
using System.Net.Http;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Linq;

namespace Peltafen.Compliance.LdiModule.Api.Packs
{
    /// <summary>
    /// "Ecuador" dataPack API endpoints
    /// </summary>
    [Route("api/ldi/packs/ECU")]
    [Produces("application/json")]
    [DontWrapResult]
    [ApiExplorerSettings(IgnoreApi = true)]
    [MultiTenancySide(MultiTenancySides.Tenant)]
    public class LdiApiEcuadorApplicationService : LdiApplicationServiceBase, ILdiApiEcuadorApplicationService
    {
        /// <summary>
        /// Consulta de antecedentes penales
        /// (Antecedentes Penales)
        /// </summary>
        [HttpGet("v1/antecedentes-penales")]
        [UnitOfWork(IsDisabled = true)]
        [AbpAuthorize("Ldi.Tenant.Api")]
        public async Task<ObjectResult> AntecedentesPenalesAsync(string identification)
        {
            // This flag decides which of the two paths below runs. The action has its UnitOfWork
            // attribute disabled, so this block opens its own short unit of work only to read the
            // filter state and completes it before any other work.
            bool disableTransformToObjectResult;
            using (var uow = UnitOfWorkManager.Begin())
            {
                // Both tenant filters are turned off only for this using block, and their previous
                // state comes back when the block is disposed.
                using (UnitOfWorkManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant))
                {
                    // The flag is read while the filters are off inside the block. When it is true
                    // the Task.Run path runs; when it is false the direct path, which answers 403
                    // on low credits, runs.
                    disableTransformToObjectResult = UnitOfWorkManager.Current.IsFilterEnabled(AbpDataFilters.MayHaveTenant);
                }

                // Nothing is written in this unit of work; completing it just closes the scope
                // opened for the flag check.
                await uow.CompleteAsync();
            }

            // The stopwatch and the ServiceUsage are declared before the branches, so the Task.Run
            // lambda captures and fills these same instances.
            var stopWatch = new Stopwatch();
            var serviceUsage = new ServiceUsage();

            if (!disableTransformToObjectResult)
            {
                // This slug must match a stored ExternalServiceEndpoints row exactly. The same
                // text is later saved as ServiceUsage.ServiceSlug, so the two must change
                // together.
                var serviceNameSlug = "[api/ldi/packs/ECU/v1/antecedentes-penales] EcuadorAntecedentesPenalesPackSearch";

                // The next line reads configuration.ExternalService without a check, so an
                // endpoint with this slug has to exist.
                var configuration = await _settingsRepository.ExternalServices_SettingsRepository.ExternalServiceEndpoints
                    .FirstOrDefaultAsync(e => e.Slug == serviceNameSlug);

                // CAP is the credit price of one call, taken from the endpoint's external service.
                var CAP = configuration.ExternalService.CreditsAmountPerUse;

                // The ApiKeyUsage stored in HttpContext.Items["APIKey"] supplies the Id, converted
                // to int to compare with the wallet's ApiKeyUsageId.
                var apiKeyId = Convert.ToInt32((HttpContext.Items["APIKey"] as ApiKeyUsage).Id);

                // The wallet is the row matching the session tenant, this external service and
                // this API key. The balance after the charge is only computed here, not stored.
                // For example, 5 credits with CAP 2 gives 3 and the call goes on, while 1 credit
                // with CAP 2 gives -1.
                var apiKeyUsageWalletAfterDiscount = (await _ldiRepository.ApiKeyUsageWallets
                    .FirstOrDefaultAsync(w => w.TenantId == AbpSession.TenantId
                    && w.ExternalServiceId == configuration.ExternalService.Id
                    && w.ApiKeyUsageId == apiKeyId)).NumberOfCredits - CAP;

                // Only a negative result refuses, so a balance exactly equal to CAP is accepted
                // and ends at zero. On refusal this path logs nothing and charges nothing.
                if (apiKeyUsageWalletAfterDiscount < 0)
                {
                    // The refusal body is an error object carrying a localized message.
                    return new ObjectResult(new
                    {
                        error = new 
                        {
                            message = L("AccessDenied_Credits_NA")
                        }
                    })
                    {
                        StatusCode = 403
                    };
                }

                // Timing starts after the credit check, so ResponseTime covers the search and the
                // result handling, not the database lookups.
                stopWatch.Start();
                // The engine receives the identification number plus the names of the settings
                // sections to read. Its ConsultationMachineSettings come from the repository's
                // LegalRecordsSettings.
                TSearchEngineSettings searchEngineSettings = new TSearchEngineSettings();
                searchEngineSettings.IdentityDocumentNumber = identification;
                var packSearchResult = new EcuadorAntecedentesPenalesPackSearchResult();


                searchEngineSettings.SettingsRootNode = "LegalRecordsSettings";
                searchEngineSettings.ConsultationMachineSettings = _settingsRepository.LegalRecordsSettings;
                searchEngineSettings.AppSettingsRootNode = "EcuadorSettings";
                // DoAntecedentesPenales is called synchronously, and its result replaces the empty
                // object created above.
                packSearchResult = EcuadorPackSearchEngine.DoAntecedentesPenales(searchEngineSettings);


                // The usage record keeps the slug, the raw StringOut and the Crime value of the
                // search result.
                serviceUsage.ServiceSlug = serviceNameSlug;
                serviceUsage.StringOut = packSearchResult.StringOut;
                serviceUsage.Crime = packSearchResult.Crime;

                stopWatch.Stop();
                // Elapsed.TotalSeconds is a fractional count; for example, 1250 ms is stored as
                // 1.25.
                serviceUsage.ResponseTime = stopWatch.Elapsed.TotalSeconds;

                // The usage is registered first, then wrapped in an ExternalServiceTransaction,
                // then in an LdiTransaction, so each outer record holds its inner one.
                ExternalServicesManager.AddServiceUsage(serviceUsage);

                var serviceTransaction = new ExternalServiceTransaction();
                serviceTransaction.ServiceUsages.Add(serviceUsage);
                serviceTransaction.Intervention = Interventions.Query;
                // Enum.Parse needs ExternalService.Slug to equal a Services member name exactly
                // (case-sensitive), otherwise it throws ArgumentException. That throw happens
                // before the wallet is charged.
                serviceTransaction.Service = (Peltafen.Compliance.LdiModule.Services)Enum.Parse(typeof(Peltafen.Compliance.LdiModule.Services), configuration.ExternalService.Slug);
                ExternalServicesManager.AddServiceTransaction(serviceTransaction);

                // The LdiTransaction is registered before the wallet update below, which receives
                // its Id.
                var ldiTransaction = new LdiTransaction();
                ldiTransaction.ExternalServiceTransactions.Add(serviceTransaction);
                LdiLogsManager.AddTransaction(ldiTransaction);

                // A fresh ApiKeyUsage carrying only the caller's Id links the LdiTransaction to
                // the API key; the object in HttpContext.Items is not passed in.
                var apiKeyUsage = new ApiKeyUsage();
                apiKeyUsage.LdiTransactions.Add(ldiTransaction);
                apiKeyUsage.Id = Convert.ToInt32((HttpContext.Items["APIKey"] as ApiKeyUsage).Id);
                LdiLogsManager.AddApiKeyUsageToTransaction(apiKeyUsage, ldiTransaction);

                //**Wallet credits transaction**
                await _ldiLogsManager._apiKeyUsageWalletTransactionManager
                    .UpdateApiKeyUsageWalletBalanceAmount(Convert.ToInt32((HttpContext.Items["APIKey"] as ApiKeyUsage).Id),
                    configuration.ExternalService.Id, -(configuration.ExternalService.CreditsAmountPerUse), ldiTransaction.Id);

                //Force flush
                _ldiRepository.Save();
                
                // By this point the wallet has been updated with the negated CreditsAmountPerUse
                // (a price of 2 sends -2) for this LdiTransaction, and the repository has been
                // saved. AntecedentesPenalesDto shapes the search result into the response body.
                return new ObjectResult(AntecedentesPenalesDto(packSearchResult))
                {
                    StatusCode = 200
                };
            }
            else
            {
                // This path repeats the lookups, check and search inside Task.Run and hands back
                // the search result object itself. That object's StatusCode becomes the HTTP
                // status below.
                var packSearchResultPublicApi = await Task.Run(async () =>
                {
                    // Same slug rule as above: it must match the stored endpoint and is reused as
                    // the logged ServiceSlug.
                    var serviceNameSlug = "[api/ldi/packs/ECU/v1/antecedentes-penales] EcuadorAntecedentesPenalesPackSearch";

                    var configuration = await _settingsRepository.ExternalServices_SettingsRepository.ExternalServiceEndpoints
                        .FirstOrDefaultAsync(e => e.Slug == serviceNameSlug);

                    var CAP = configuration.ExternalService.CreditsAmountPerUse;

                    // Same requirement that HttpContext.Items["APIKey"] holds an ApiKeyUsage; this
                    // path keeps apiKeyId and reuses it for the wallet update.
                    var apiKeyId = Convert.ToInt32((HttpContext.Items["APIKey"] as ApiKeyUsage).Id);

                    // Same rule: the call is refused only if the balance minus CAP is negative,
                    // for example 1 credit against a price of 2.
                    var apiKeyUsageWalletAfterDiscount = (await _ldiRepository.ApiKeyUsageWallets
                        .FirstOrDefaultAsync(w => w.TenantId == AbpSession.TenantId
                        && w.ExternalServiceId == configuration.ExternalService.Id
                        && w.ApiKeyUsageId == apiKeyId)).NumberOfCredits - CAP;

                    // Unlike the direct path, a refusal here is still logged, but the wallet is
                    // left unchanged.
                    if (apiKeyUsageWalletAfterDiscount < 0)
                    {
                        // The refused usage records zero response time, empty output and the
                        // identification sent by the client, so the attempt stays traceable.
                        serviceUsage.ResponseTime = 0;
                        serviceUsage.StringOut = "";
                        serviceUsage.Parameters.Add(new ServiceUsageParameter {
                            ParameterName = "identification",
                            ParameterValueClient = identification
                        });

                        ExternalServicesManager.AddServiceUsage(serviceUsage);

                        var refusedServiceTransaction = new ExternalServiceTransaction();
                        refusedServiceTransaction.ServiceUsages.Add(serviceUsage);
                        refusedServiceTransaction.Intervention = Interventions.Query;
                        // Same Enum.Parse requirement: the external service slug must name a
                        // Services member exactly.
                        refusedServiceTransaction.Service = (Peltafen.Compliance.LdiModule.Services)Enum.Parse(typeof(Peltafen.Compliance.LdiModule.Services), configuration.ExternalService.Slug);
                        ExternalServicesManager.AddServiceTransaction(refusedServiceTransaction);

                        // The refused transaction chain ends at the LdiTransaction; no wallet
                        // update or repository save follows it.
                        var refusedLdiTransaction = new LdiTransaction();
                        refusedLdiTransaction.ExternalServiceTransactions.Add(refusedServiceTransaction);
                        LdiLogsManager.AddTransaction(refusedLdiTransaction);

                        // An empty result object stands for the refusal; the DTO shaping and its
                        // StatusCode then decide what the client sees.
                        return new EcuadorAntecedentesPenalesPackSearchResult();
                    }

                    // Timing again starts only once the credit check has passed.
                    stopWatch.Start();
                    TSearchEngineSettings searchEngineSettings = new TSearchEngineSettings();
                    searchEngineSettings.IdentityDocumentNumber = identification;
                    var packSearchResult = new EcuadorAntecedentesPenalesPackSearchResult();


                    searchEngineSettings.SettingsRootNode = "LegalRecordsSettings";
                    searchEngineSettings.ConsultationMachineSettings = _settingsRepository.LegalRecordsSettings;
                    searchEngineSettings.AppSettingsRootNode = "EcuadorSettings";
                    // Same synchronous engine call with the same settings sections as the direct
                    // path.
                    packSearchResult = EcuadorPackSearchEngine.DoAntecedentesPenales(searchEngineSettings);


                    // The usage captures slug, output and Crime exactly as in the direct path.
                    serviceUsage.ServiceSlug = serviceNameSlug;
                    serviceUsage.StringOut = packSearchResult.StringOut;
                    serviceUsage.Crime = packSearchResult.Crime;

                    stopWatch.Stop();
                    serviceUsage.ResponseTime = stopWatch.Elapsed.TotalSeconds;

                    // Registration order matches the direct path: usage, then
                    // ExternalServiceTransaction, then LdiTransaction.
                    ExternalServicesManager.AddServiceUsage(serviceUsage);

                    var serviceTransaction = new ExternalServiceTransaction();
                    serviceTransaction.ServiceUsages.Add(serviceUsage);
                    serviceTransaction.Intervention = Interventions.Query;
                    // Enum.Parse throws if the slug names no Services member, which ends the task
                    // before any charge.
                    serviceTransaction.Service = (Peltafen.Compliance.LdiModule.Services)Enum.Parse(typeof(Peltafen.Compliance.LdiModule.Services), configuration.ExternalService.Slug);
                    ExternalServicesManager.AddServiceTransaction(serviceTransaction);

                    var ldiTransaction = new LdiTransaction();
                    ldiTransaction.ExternalServiceTransactions.Add(serviceTransaction);
                    LdiLogsManager.AddTransaction(ldiTransaction);

                    //**Wallet credits transaction**
                    await _ldiLogsManager._apiKeyUsageWalletTransactionManager
                        .UpdateApiKeyUsageWalletBalanceAmount(apiKeyId,
                        configuration.ExternalService.Id, -(configuration.ExternalService.CreditsAmountPerUse), ldiTransaction.Id);

                    //Force flush
                    _ldiRepository.Save();

                    // The wallet has been charged through apiKeyId and the repository saved before
                    // this return, so a completed search is always paid for before the response is
                    // built.
                    return packSearchResult;
                });

                // The status comes from the result object, both for a completed search and for the
                // empty object returned on refusal.
                return new ObjectResult(AntecedentesPenalesDto(packSearchResultPublicApi))
                {
                    StatusCode = packSearchResultPublicApi.StatusCode
                };
            }
        }

        /// <summary>
        /// Consulta de procesos judiciales en la Función Judicial
        /// (Procesos Judiciales)
        /// </summary>
        [HttpGet("v1/procesos-judiciales")]
        [UnitOfWork(IsDisabled = true)]
        [AbpAuthorize("Ldi.Tenant.Api")]
        public async Task<ObjectResult> ProcesosJudicialesAsync(string identification)
        {
            // Same branch choice as in AntecedentesPenalesAsync: the flag is read in its own short
            // unit of work with both tenant filters off.
            bool disableTransformToObjectResult;
            using (var uow = UnitOfWorkManager.Begin())
            {
                using (UnitOfWorkManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant))
                {
                    disableTransformToObjectResult = UnitOfWorkManager.Current.IsFilterEnabled(AbpDataFilters.MayHaveTenant);
                }

                await uow.CompleteAsync();
            }

            var stopWatch = new Stopwatch();
            var serviceUsage = new ServiceUsage();

            if (!disableTransformToObjectResult)
            {
                // Slug for the judicial-process endpoint; it must match a stored
                // ExternalServiceEndpoints row and is reused as ServiceSlug.
                var serviceNameSlug = "[api/ldi/packs/ECU/v1/procesos-judiciales] EcuadorProcesosJudicialesPackSearch";

                var configuration = await _settingsRepository.ExternalServices_SettingsRepository.ExternalServiceEndpoints
                    .FirstOrDefaultAsync(e => e.Slug == serviceNameSlug);

                var CAP = configuration.ExternalService.CreditsAmountPerUse;

                // The caller's API key Id comes from the ApiKeyUsage in
                // HttpContext.Items["APIKey"].
                var apiKeyId = Convert.ToInt32((HttpContext.Items["APIKey"] as ApiKeyUsage).Id);

                // The wallet is selected by session tenant, external service and API key, and the
                // balance after the charge is only computed, for example 4 credits with CAP 1
                // gives 3.
                var apiKeyUsageWalletAfterDiscount = (await _ldiRepository.ApiKeyUsageWallets
                    .FirstOrDefaultAsync(w => w.TenantId == AbpSession.TenantId
                    && w.ExternalServiceId == configuration.ExternalService.Id
                    && w.ApiKeyUsageId == apiKeyId)).NumberOfCredits - CAP;

                // A negative result refuses without logging or charging; a balance equal to CAP is
                // still accepted.
                if (apiKeyUsageWalletAfterDiscount < 0)
                {
                    return new ObjectResult(new
                    {
                        error = new 
                        {
                            message = L("AccessDenied_Credits_NA")
                        }
                    })
                    {
                        StatusCode = 403
                    };
                }
                
                // This engine call is asynchronous and takes the identification number directly,
                // with no settings object.
                stopWatch.Start();
                var packSearchResult = await EcuadorPackSearchEngine.DoProcesosJudicialesAsync(identification);


                serviceUsage.ServiceSlug = serviceNameSlug;
                serviceUsage.StringOut = packSearchResult.StringOut;
                // daList collects one DomainAggregates.judicial_processes per returned process for
                // the usage log; an empty search result leaves it empty.
                var daList = new System.Collections.Generic.List<Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador.DomainAggregates.judicial_processes>();

                foreach (var item in packSearchResult.JudicialProcesses)
                {
                    var processDomainAggregate = new Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador.DomainAggregates.judicial_processes();

                    processDomainAggregate.process_number = item.process_number;

                    // A missing creation_date is replaced on the returned item itself, so the
                    // placeholder also reaches the response body, not only the log.
                    if (item.creation_date == null)
                    {
                        item.creation_date = "--/--/----";
                    }

                    processDomainAggregate.creation_date = item.creation_date;
                    // Convert.ToDateTime yields DateTime.MinValue for null and throws
                    // FormatException for text it cannot parse in the current culture. Such a
                    // throw ends the request before anything is logged or charged.
                    processDomainAggregate.date_added = Convert.ToDateTime(item.date_added);
                    processDomainAggregate.process_number_also_known_as = item.process_number_also_known_as;
                    processDomainAggregate.judicial_matter_reference = item.judicial_matter_reference;
                    processDomainAggregate.judicial_matter_reference_also_known_as = item.judicial_matter_reference_also_known_as;
                    processDomainAggregate.judicial_headquarter_or_agency_reference = item.judicial_headquarter_or_agency_reference;
                    processDomainAggregate.judicial_headquarter_also_known_as = item.judicial_headquarter_also_known_as;
                    processDomainAggregate.on_behalf_of = item.on_behalf_of;
                    processDomainAggregate.status = item.status;

                    // Roles, records and sessions are not copied. Each object has its date_added
                    // normalized in place and is added by reference, so the aggregate and the
                    // response share these instances.
                    foreach (var caseRole in item.roles)
                    {
                        caseRole.date_added = Convert.ToDateTime(caseRole.date_added);
                        processDomainAggregate.roles.Add(caseRole);
                    }

                    // Records get the same in-place date conversion and shared reference as roles.
                    foreach (var record in item.records)
                    {
                        record.date_added = Convert.ToDateTime(record.date_added);
                        processDomainAggregate.records.Add(record);
                    }

                    // Sessions follow the same pattern as roles and records.
                    foreach (var session in item.sessions)
                    {
                        session.date_added = Convert.ToDateTime(session.date_added);
                        processDomainAggregate.sessions.Add(session);
                    }

                    daList.Add(processDomainAggregate);
                }

                // The usage log stores the converted aggregates, while the response later returns
                // the original search result.
                serviceUsage.JudicialProcesses = daList;

                stopWatch.Stop();
                serviceUsage.ResponseTime = stopWatch.Elapsed.TotalSeconds;

                // The usage is registered, then wrapped in an ExternalServiceTransaction and an
                // LdiTransaction, as in the other endpoint.
                ExternalServicesManager.AddServiceUsage(serviceUsage);

                var serviceTransaction = new ExternalServiceTransaction();
                serviceTransaction.ServiceUsages.Add(serviceUsage);
                serviceTransaction.Intervention = Interventions.Query;
                // ExternalService.Slug must equal a Services member name exactly, or Enum.Parse
                // throws before the charge.
                serviceTransaction.Service = (Peltafen.Compliance.LdiModule.Services)Enum.Parse(typeof(Peltafen.Compliance.LdiModule.Services), configuration.ExternalService.Slug);
                ExternalServicesManager.AddServiceTransaction(serviceTransaction);

                var ldiTransaction = new LdiTransaction();
                ldiTransaction.ExternalServiceTransactions.Add(serviceTransaction);
                LdiLogsManager.AddTransaction(ldiTransaction);

                // A fresh ApiKeyUsage carrying only the caller's Id links the LdiTransaction to
                // the API key.
                var apiKeyUsage = new ApiKeyUsage();
                apiKeyUsage.LdiTransactions.Add(ldiTransaction);
                apiKeyUsage.Id = Convert.ToInt32((HttpContext.Items["APIKey"] as ApiKeyUsage).Id);
                LdiLogsManager.AddApiKeyUsageToTransaction(apiKeyUsage, ldiTransaction);

                //**Wallet credits transaction**
                await _ldiLogsManager._apiKeyUsageWalletTransactionManager
                    .UpdateApiKeyUsageWalletBalanceAmount(Convert.ToInt32((HttpContext.Items["APIKey"] as ApiKeyUsage).Id),
                    configuration.ExternalService.Id, -(configuration.ExternalService.CreditsAmountPerUse), ldiTransaction.Id);

                //Force flush
                _ldiRepository.Save();

                // The wallet is charged and saved before this check, so a search that finds no
                // processes still costs credits. It answers 404 with a localized NoInformation
                // message.
                if (packSearchResult.JudicialProcesses.Any())
                {
                    // A non-empty result is returned whole, including StringOut and any
                    // placeholder creation dates.
                    return new ObjectResult(packSearchResult)
                    {
                        StatusCode = 200
                    };
                }
                else
                {
                    return new ObjectResult(new
                    {
                        error = new
                        {
                            message = L("NoInformation")
                        }
                    })
                    {
                        StatusCode = 404
                    };
                }
                
            }
            else
            {
                // This path repeats the lookups, check, search and mapping inside Task.Run and
                // hands back the search result object.
                var packSearchResultPublicApi = await Task.Run(async () =>
                {
                    var serviceNameSlug = "[api/ldi/packs/ECU/v1/procesos-judiciales] EcuadorProcesosJudicialesPackSearch";

                    var configuration = await _settingsRepository.ExternalServices_SettingsRepository.ExternalServiceEndpoints
                        .FirstOrDefaultAsync(e => e.Slug == serviceNameSlug);

                    var CAP = configuration.ExternalService.CreditsAmountPerUse;

                    // apiKeyId is kept and reused later for the wallet update in this path.
                    var apiKeyId = Convert.ToInt32((HttpContext.Items["APIKey"] as ApiKeyUsage).Id);

                    var apiKeyUsageWalletAfterDiscount = (await _ldiRepository.ApiKeyUsageWallets
                        .FirstOrDefaultAsync(w => w.TenantId == AbpSession.TenantId
                        && w.ExternalServiceId == configuration.ExternalService.Id
                        && w.ApiKeyUsageId == apiKeyId)).NumberOfCredits - CAP;

                    // Same rule: only a balance that would go negative refuses the call.
                    if (apiKeyUsageWalletAfterDiscount < 0)
                    {
                        // The refused usage is still logged with zero response time, empty output
                        // and the client's identification, and no credits are taken.
                        serviceUsage.ResponseTime = 0;
                        serviceUsage.StringOut = "";
                        serviceUsage.Parameters.Add(new ServiceUsageParameter
                        {
                            ParameterName = "identification",
                            ParameterValueClient = identification
                        });

                        ExternalServicesManager.AddServiceUsage(serviceUsage);

                        var refusedServiceTransaction = new ExternalServiceTransaction();
                        refusedServiceTransaction.ServiceUsages.Add(serviceUsage);
                        refusedServiceTransaction.Intervention = Interventions.Query;
                        // Enum.Parse needs the external service slug to name a Services member
                        // exactly.
                        refusedServiceTransaction.Service = (Peltafen.Compliance.LdiModule.Services)Enum.Parse(typeof(Peltafen.Compliance.LdiModule.Services), configuration.ExternalService.Slug);
                        ExternalServicesManager.AddServiceTransaction(refusedServiceTransaction);

                        var refusedLdiTransaction = new LdiTransaction();
                        refusedLdiTransaction.ExternalServiceTransactions.Add(refusedServiceTransaction);
                        LdiLogsManager.AddTransaction(refusedLdiTransaction);

                        // A refused call returns a fresh result, and the Any() check below sends
                        // it to the 404 answer when its JudicialProcesses list is empty.
                        return new EcuadorProcesosJudicialesPackSearchResult();
                    }

                    // Timing starts only after the credit check has passed.
                    stopWatch.Start();
                    var packSearchResult = await EcuadorPackSearchEngine.DoProcesosJudicialesAsync(identification);


                    serviceUsage.ServiceSlug = serviceNameSlug;
                    serviceUsage.StringOut = packSearchResult.StringOut;
                    var daList = new System.Collections.Generic.List<Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador.DomainAggregates.judicial_processes>();

                    foreach (var item in packSearchResult.JudicialProcesses)
                    {
                        var processDomainAggregate = new Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador.DomainAggregates.judicial_processes();

                        processDomainAggregate.process_number = item.process_number;

                        // Same placeholder rule; it changes the returned item, so the response
                        // shows it too.
                        if (item.creation_date == null)
                        {
                            item.creation_date = "--/--/----";
                        }

                        processDomainAggregate.creation_date = item.creation_date;
                        // A null date_added becomes DateTime.MinValue; text that cannot be parsed
                        // throws FormatException and ends the task before any charge.
                        processDomainAggregate.date_added = Convert.ToDateTime(item.date_added);
                        processDomainAggregate.process_number_also_known_as = item.process_number_also_known_as;
                        processDomainAggregate.judicial_matter_reference = item.judicial_matter_reference;
                        processDomainAggregate.judicial_matter_reference_also_known_as = item.judicial_matter_reference_also_known_as;
                        processDomainAggregate.judicial_headquarter_or_agency_reference = item.judicial_headquarter_or_agency_reference;
                        processDomainAggregate.judicial_headquarter_also_known_as = item.judicial_headquarter_also_known_as;
                        processDomainAggregate.on_behalf_of = item.on_behalf_of;
                        processDomainAggregate.status = item.status;

                        // Role, record and session objects are normalized in place and shared by
                        // reference between the log aggregate and the result.
                        foreach (var caseRole in item.roles)
                        {
                            caseRole.date_added = Convert.ToDateTime(caseRole.date_added);
                            processDomainAggregate.roles.Add(caseRole);
                        }

                        foreach (var record in item.records)
                        {
                            record.date_added = Convert.ToDateTime(record.date_added);
                            processDomainAggregate.records.Add(record);
                        }

                        foreach (var session in item.sessions)
                        {
                            session.date_added = Convert.ToDateTime(session.date_added);
                            processDomainAggregate.sessions.Add(session);
                        }

                        daList.Add(processDomainAggregate);
                    }

                    // The converted aggregates go to the usage log only; the result returned below
                    // keeps the original items.
                    serviceUsage.JudicialProcesses = daList;

                    stopWatch.Stop();
                    serviceUsage.ResponseTime = stopWatch.Elapsed.TotalSeconds;

                    ExternalServicesManager.AddServiceUsage(serviceUsage);

                    var serviceTransaction = new ExternalServiceTransaction();
                    serviceTransaction.ServiceUsages.Add(serviceUsage);
                    serviceTransaction.Intervention = Interventions.Query;
                    // Enum.Parse throws if ExternalService.Slug names no Services member.
                    serviceTransaction.Service = (Peltafen.Compliance.LdiModule.Services)Enum.Parse(typeof(Peltafen.Compliance.LdiModule.Services), configuration.ExternalService.Slug);
                    ExternalServicesManager.AddServiceTransaction(serviceTransaction);

                    var ldiTransaction = new LdiTransaction();
                    ldiTransaction.ExternalServiceTransactions.Add(serviceTransaction);
                    LdiLogsManager.AddTransaction(ldiTransaction);

                    //**Wallet credits transaction**
                    await _ldiLogsManager._apiKeyUsageWalletTransactionManager
                        .UpdateApiKeyUsageWalletBalanceAmount(apiKeyId,
                        configuration.ExternalService.Id, -(configuration.ExternalService.CreditsAmountPerUse), ldiTransaction.Id);

                    //Force flush
                    _ldiRepository.Save();

                    // The wallet has already been charged with the negated per-use price and the
                    // repository saved before this return.
                    return packSearchResult;
                });

                // A non-empty result keeps the StatusCode carried by the result object rather than
                // a fixed 200.
                if (packSearchResultPublicApi.JudicialProcesses.Any())
                {
                    return new ObjectResult(packSearchResultPublicApi)
                    {
                        StatusCode = packSearchResultPublicApi.StatusCode
                    };
                }
                else
                {
                    // An empty process list answers 404 with the localized NoInformation message,
                    // whatever StatusCode the result object carries.
                    return new ObjectResult(new
                    {
                        error = new
                        {
                            message = L("NoInformation")
                        }
                    })
                    {
                        StatusCode = 404
                    };
                }
            }
        }
    }
}
