/*
 * Handles tenant-side management of batch controls: saving control and export configurations,
 * soft-deleting and restoring them, paged lists, edit and detail models, report files and
 * background runs and exports. Every operation goes through the injected repositories and the
 * current unit of work. Several writes switch that unit of work to the host side (tenant id null)
 * while mapping input onto an entity, and the previous tenant returns when the using block ends.
 * An export configuration can only be linked to a control that already exists, because it is
 * attached by ControlId. Create and launch failures are logged, then rethrown as a localized
 * UserFriendlyException.
 */
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.AutoMapper;
using Abp.BackgroundJobs;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Extensions;
using Abp.Linq.Extensions;
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using Abp.UI;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using System.Transactions;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data.Export;
using Peltafen.Compliance.Data.Segments;
using Peltafen.Compliance.Dto;
using Peltafen.Compliance.LdiModule.Batch.Jobs;
using Peltafen.Compliance.Storage;
using Peltafen.Compliance.Workflows;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http;

namespace Peltafen.Compliance.LdiModule.Batch
{
    [MultiTenancySide(MultiTenancySides.Tenant)]
    [AbpAuthorize("Ldi.Tenant.Ui")]
    public partial class LdiBatchApplicationService : LdiApplicationServiceBase, ILdiBatchApplicationService, ITransientDependency
    {
        private readonly UserManager userManager;
        private readonly IWebHostEnvironment hostingEnvironment;
        private readonly IBackgroundJobManager backgroundJobManager;
        private readonly ITempFileCacheManager tempFileCacheManager;
        /// <summary>
        /// Issues the token that LaunchBatchControlProcess passes to the control-run job as
        /// TaskUid.
        /// </summary>
        private readonly TaskStatusService taskStatusService;
        private readonly EvaluationRepository evaluationRepository;
        private readonly IRepository<BatchControlConfig, long> batchControlConfigRepository;
        private readonly IRepository<BatchControlRecord, long> batchControlRecordRepository;
        private readonly IRepository<ExportConfiguration, long> exportConfigurationRepository;
        private readonly IRepository<SearchConfiguration, long> searchConfigurationRepository;
        /// <summary>
        /// Lets CreateOrUpdateBatchControlConfig resolve each source's HostSourceKind from its
        /// HostSourceKindID while the host scope is active.
        /// </summary>
        private readonly IRepository<HostSourceKind> hostSourceKindRepository;
        private readonly IRepository<WorkflowDefinition, string> workflowDefinitionRepository;
        private readonly IRepository<Empresa> empresaRepository;

        public LdiBatchApplicationService(
            UserManager userManager,
            IWebHostEnvironment hostingEnvironment,
            IBackgroundJobManager backgroundJobManager,
            ITempFileCacheManager tempFileCacheManager,
            TaskStatusService taskStatusService,
            EvaluationRepository evaluationRepository,
            IRepository<BatchControlConfig, long> batchControlConfigRepository,
            IRepository<BatchControlRecord, long> batchControlRecordRepository,
            IRepository<ExportConfiguration, long> exportConfigurationRepository,
            IRepository<SearchConfiguration, long> searchConfigurationRepository,
            IRepository<HostSourceKind> hostSourceKindRepository,
            IRepository<WorkflowDefinition, string> workflowDefinitionRepository,
            IRepository<Empresa> empresaRepository)
        {
            this.userManager = userManager;
            this.hostingEnvironment = hostingEnvironment;
            this.backgroundJobManager = backgroundJobManager;
            this.tempFileCacheManager = tempFileCacheManager;
            this.taskStatusService = taskStatusService;
            this.evaluationRepository = evaluationRepository;
            this.batchControlConfigRepository = batchControlConfigRepository;
            this.batchControlRecordRepository = batchControlRecordRepository;
            this.exportConfigurationRepository = exportConfigurationRepository;
            this.searchConfigurationRepository = searchConfigurationRepository;
            this.hostSourceKindRepository = hostSourceKindRepository;
            this.workflowDefinitionRepository = workflowDefinitionRepository;
            this.empresaRepository = empresaRepository;
        }

        /// <summary>
        /// Loads the config by ConfigId, or creates a new one, and fills in every source's kind. It
        /// then computes the completeness flag, maps the input onto the entity, and saves. The
        /// returned DTO is built from the saved entity, not from the input.
        /// </summary>
        [HttpPost]
        [AbpAuthorize("Ldi.Tenant.Ui", "Ldi.Tenant.Ui.Config")]
        public async Task<BatchControlConfigDto> CreateOrUpdateBatchControlConfig(BatchControlConfigEditInput input)
        {
            // IgnoreCycles lets the debug dump of the sources skip reference loops instead of
            // throwing on them.
            var options = new JsonSerializerOptions { ReferenceHandler = ReferenceHandler.IgnoreCycles };
            try
            {
                var config = await batchControlConfigRepository.LoadAsGetOrCreateAsync(input.ConfigId);
                // The unit of work runs with tenant id null inside this block, and disposing the
                // handle restores the caller's tenant.
                using (var _ = CurrentUnitOfWork.SetTenantId(null))
                {
                    Logger.Debug(JsonSerializer.Serialize(input.Sources, options));
                    // The kind is filled before the completeness check and the mapping, so both
                    // see each source's kind object as well as its id.
                    input.Sources.ForEach(source => source.HostSourceKind = hostSourceKindRepository.GetAndFill(source.HostSourceKindID));
                    // The flag is set on the input before Map, so it is copied onto the entity
                    // along with the other values.
                    input.IsConfigurationComplete = IsBatchControlConfigComplete(input);
                    input.Map(config);
                }
                await batchControlConfigRepository.UpdateAsync(config);
                // SaveChangesAsync runs before MapTo, so a newly created config already has its
                // generated Id in the returned DTO.
                await CurrentUnitOfWork.SaveChangesAsync();
                return config.MapTo<BatchControlConfigDto>();
            }
            catch (Exception e)
            {
                Logger.Error(plainTextLogger + " METHOD: CreateOrUpdateControlConfig", e);
                // The user-facing message names the control by input.Name and input.Id.
                throw new UserFriendlyException(string.Format(L("TheBatchControlXoutOfYwasNotCreatedProperlyPleaseReviewConfigurationAndFixIt"), input.Name, input.Id));
            }
        }

        /// <summary>
        /// Saves the export configuration first, then links it to the control given by ControlId.
        /// The input is returned with the resulting ExportConfigurationId, so the client holds the
        /// id of a newly created row.
        /// </summary>
        [HttpPost]
        public async Task<BatchControlExportConfigurationEditInput> CreateOrUpdateBatchControlExportConfiguration(BatchControlExportConfigurationEditInput input)
        {
            var options = new JsonSerializerOptions { ReferenceHandler = ReferenceHandler.IgnoreCycles };
            try
            {
                var exportConfiguration = await exportConfigurationRepository.LoadAsGetOrCreateAsync(input.ExportConfigurationId);
                using (var _ = CurrentUnitOfWork.SetTenantId(null))
                {
                    Logger.Debug(JsonSerializer.Serialize(input.ExportConfiguration, options));
                    input.ExportConfiguration.Map(exportConfiguration);
                }
                // The export row needs its id before it can be referenced, so it is inserted or
                // updated ahead of the control.
                var exportConfigurationId = await exportConfigurationRepository.InsertOrUpdateAndGetIdAsync(exportConfiguration);
                // Get throws when no control has ControlId, and the catch below turns that into
                // the user-facing error.
                var batchControlConfig = batchControlConfigRepository.Get(input.ControlId);
                // The foreign key is assigned after MapPropertiesTo, so the fresh id overrides
                // whatever the mapping wrote to ExportConfigurationId.
                input.MapPropertiesTo(batchControlConfig);
                batchControlConfig.ExportConfigurationId = exportConfigurationId;
                input.ExportConfigurationId = exportConfigurationId;
                // One SaveChangesAsync commits the control's new properties together with its link
                // to the export configuration.
                await CurrentUnitOfWork.SaveChangesAsync();
                return input;
            }
            catch (Exception e)
            {
                Logger.Error(plainTextLogger + " METHOD: CreateOrUpdateControlExportConfiguration", e);
                throw new UserFriendlyException(string.Format(L("TheBatchControlExportConfigurationXoutOfYwasNotCreatedProperlyPleaseReviewConfigurationAndFixIt"), input.Name, input.ControlId));
            }
        }

        /// <summary>
        /// Deletion is soft: the row stays in place with IsDeleted set, and
        /// RecoverBatchControlConfig can clear the flag again.
        /// </summary>
        [HttpPost]
        public async Task DeleteBatchControlConfig(EntityDto input)
        {
            var getEntity = await batchControlConfigRepository.LoadAsReadOnly(input.Id);
            using (var _ = CurrentUnitOfWork.SetTenantId(null))
            {
                getEntity.IsDeleted = true;
            }
            await batchControlConfigRepository.UpdateAsync(getEntity);
        }

        /// <summary>
        /// Joins the config, its newest run record, its schedule and its field set into one
        /// read-only view.
        /// </summary>
        [HttpGet]
        public async Task<BatchControlDetails> GetBatchControlConfigForDetails(EntityDto input)
        {
            var config = await batchControlConfigRepository.LoadAsReadOnly(input.Id, c => c.BatchControlExportConfiguration);
            return new BatchControlDetails()
            {
                Config = config.MapTo<BatchControlConfigListDto>(),
                Latest = await batchControlRecordRepository.GetAll().Where(r => r.ControlConfigId == config.Id)
                    .OrderByDescending(r => r.CreationTime).FirstOrDefaultAsync(),
                Schedule = config.BatchControlSchedule.MapTo<BatchControlConfigScheduleDto>(),
                Fields = config.GetControlFieldSet().MapTo<List<SegmentDto>>()
            };
        }

        /// <summary>
        /// Builds the edit form: the config plus every lookup list the form offers (search
        /// configurations, Person segments, source kinds and workflows).
        /// </summary>
        [HttpGet]
        public async Task<BatchControlConfigEditDto> GetBatchControlConfigForEdit(EntityDto input)
        {
            var batchControlConfig = await batchControlConfigRepository.LoadAsReadOnly(input.Id);
            var searchConfigs = await searchConfigurationRepository.GetAllListAsync();
            var segments = await empresaRepository.LoadSegments(typeof(Peltafen.Compliance.LdiModule.Person));
            var kinds = await hostSourceKindRepository.GetAllListAsync();
            // A workflow is listed only when it is active, is an activity workflow and is not a
            // system workflow; failing any one of these drops it.
            var workflows = await workflowDefinitionRepository.GetAllListAsync(w => w.State == WorkflowWithVersionState.Active && w.IsActivityWorkflow && !w.IsSystem);
            var model = new BatchControlConfigEditDto()
            {
                SearchConfigList = searchConfigs.Select(t => t.GetAsDefinition<SearchConfiguration>()).ToArray(),
                FieldSet = new DynamicListDto()
                {
                    Attributes = segments.MapTo<List<SegmentDto>>()
                },
                Config = batchControlConfig.MapTo<BatchControlConfigEditInput>(),
                SourceKinds = kinds.MapTo<List<HostSourceKindDto>>(),
                Workflows = workflows.MapTo<List<WorkflowDefinitionDto>>()
            };
            // The flag is recomputed from the current data rather than taken as stored, so the
            // form reflects any change in the lookups since the last save.
            model.Config.IsConfigurationComplete = IsBatchControlConfigComplete(model.Config);
            return model;
        }

        /// <summary>
        /// Gets Batch Configuration For Schedule
        /// </summary>
        [HttpGet]
        public async Task<BatchControlConfigScheduleInput> GetBatchControlConfigForSchedule(EntityDto input)
        {
            // Returns only the schedule part of the stored config, mapped to the schedule input
            // shape.
            var entity = await batchControlConfigRepository.LoadAsReadOnly(input.Id);
            return entity.BatchControlSchedule.MapTo<BatchControlConfigScheduleInput>();
        }

        /// <summary>
        /// Paged list of non-system configs. The total count is taken after filtering but before
        /// sorting and paging, so it counts every match.
        /// </summary>
        [HttpPost]
        public async Task<PagedResultDto<BatchControlConfigDto>> GetBatchControlConfigForUIList(BatchControlConfigListInput input)
        {
            var query = batchControlConfigRepository.GetAll().Where(a => !a.IsSystem);
            // The text filter matches part of Name or Description, or the exact Id text: a filter
            // of "42" matches Id 42 and any name containing "42".
            if (!input.Filter.IsNullOrEmpty())
                query = query.Where(y =>
                    y.Name.Contains(input.Filter) ||
                    y.Description.Contains(input.Filter) ||
                    y.Id.ToString() == input.Filter);
            // A null or empty Kinds array leaves every control kind in the list.
            if (input.Kinds != null && input.Kinds.Length > 0)
                query = query.Where(c => input.Kinds.Contains(c.ControlKind));
            var count = await query.CountAsync();
            // input.Sorting is a text clause such as "Name desc", parsed by
            // System.Linq.Dynamic.Core.
            query = query.OrderBy(input.Sorting).PageBy(input);
            var list = await query.ToListAsync();
            return new PagedResultDto<BatchControlConfigDto>(count, list.MapTo<List<BatchControlConfigDto>>());
        }

        /// <summary>
        /// Always returns an Input whose ControlId is the requested control. When no export
        /// configuration is linked, that Input is empty, ready to be filled and saved.
        /// </summary>
        [HttpGet]
        public async Task<BatchControlExportConfiguration> GetBatchControlExportConfiguration(EntityDto input)
        {
            var exportDto = new BatchControlExportConfiguration();
            var getEntity = await batchControlConfigRepository.LoadAsReadOnly(input.Id, c => c.BatchControlExportConfiguration);
            if (getEntity.BatchControlExportConfiguration != null)
            {
                exportDto.Input = getEntity.BatchControlExportConfiguration.MapTo<BatchControlExportConfigurationEditInput>();
                exportDto.Input.ControlId = input.Id;
            }
            else
            {
                exportDto.Input = new BatchControlExportConfigurationEditInput();
                exportDto.Input.ControlId = input.Id;
            }
            return exportDto;
        }

        /// <summary>
        /// Returns every export configuration, unpaged, for selection.
        /// </summary>
        [HttpGet]
        public async Task<ListResultDto<ExportConfigurationDto>> GetBatchControlExportConfigurations()
        {
            var exportConfigurations = await exportConfigurationRepository.GetAllListAsync();
            return new ListResultDto<ExportConfigurationDto>(exportConfigurations.MapTo<List<ExportConfigurationDto>>());
        }

        /// <summary>
        /// A ControlId of zero or less lists run records of all controls, newest Processed first,
        /// with the total counted before paging.
        /// </summary>
        [HttpPost]
        public async Task<PagedResultDto<BatchControlRecordDto>> GetBatchControlRecordsForUIList(BatchControlRecordListInput input)
        {
            var query = batchControlRecordRepository.GetAll()
                .WhereIf(input.ControlId > 0, r => r.ControlConfigId == input.ControlId)
                .OrderByDescending(a => a.Processed);

            var count = await query.CountAsync();
            var list = await query.PageBy(input).ToListAsync();
            return new PagedResultDto<BatchControlRecordDto>(count, list.MapTo<List<BatchControlRecordDto>>());
        }

        /// <summary>
        /// Writes the report of one run to a temporary download file and returns its display name
        /// and access token. The file name is built by replacing tokens in a fixed order.
        /// </summary>
        [HttpGet]
        public async Task<FileDto> GetBatchControlReport(long controlId, long batchControlRecordId)
        {
            var controlConfig = await batchControlConfigRepository.LoadAsReadOnly(controlId);
            var batchControlRecord = await batchControlRecordRepository.LoadAsReadOnly(batchControlRecordId, r => r.PersonsControl);
            var fields = await empresaRepository.LoadSegments(typeof(LdiModule.Person));
            var model = new BatchReportModel(controlConfig, batchControlRecord, fields);
            // Token order matters. With Start in March and semester 1, "RPT-MM-SS" becomes
            // "RPT-03-SS" and then "RPT-03-01".
            model.FileName = model.FileName.Replace("MONTH", model.Start.ToString("MMM", System.Globalization.CultureInfo.InvariantCulture));
            model.FileName = model.FileName.Replace("MM", model.Start.Month.ToString().PadLeft(2, '0'));
            model.FileName = model.FileName.Replace("SS", model.SemesterNumber.ToString().PadLeft(2, '0'));
            model.FileName = model.FileName.Replace("MES", model.StartAsText);
            model.FileName = model.FileName.Replace("ZZZZZ", model.FileId);
            // yyyy and dd take today's date, while MM, MONTH and MES take the report's Start.
            model.FileName = model.FileName.Replace("yyyy", DateTime.Today.Year.ToString());
            model.FileName = model.FileName.Replace("dd", DateTime.Today.Day.ToString().PadLeft(2, '0'));
            // The names go in after the date tokens, so letters such as "dd" in a name stay as
            // written.
            model.FileName = model.FileName.Replace("CONFIG", model.Name);
            model.FileName = model.FileName.Replace("CUSTOMER", model.Customer);
            // F becomes the first letter of the Pascal-cased export format.
            model.FileName = model.FileName.Replace("F", model.ExportFormat.ToPascalCase().Substring(0, 1));
            // Characters matched by IllegalCharactersRegex are stripped, then ToSafeFileName
            // adjusts the remaining name.
            model.FileName = IllegalCharactersRegex.Replace(model.FileName, "");
            model.FileName = model.FileName.ToSafeFileName();
            var temporaryFileName = model.FileName;
            // The file on disk is named by this random token. The display name travels only in the
            // returned FileDto.
            var fileToken = Guid.NewGuid().ToString();
            var filePath = AppFileHelper.GetTempDownloadFilePath(fileToken);
            // Alerts are counted per distinct EntityId, so alerted rows for A, A and B give 2, not
            // 3.
            var alertsCount = await personControlRecordRepository.GetAll().Where(r => r.ControlRecordId == batchControlRecordId && r.HasAlert).GroupBy(r => r.EntityId)
                .CountAsync();
            model.SetReport(true, alertsCount);
            model.SetExport(false);
            // The temp directory must exist before File.Create, which throws when the folder is
            // missing.
            AppFileHelper.MakeAppTempDir();

            // Both using blocks close before the FileDto is returned, so the file is fully written
            // and released first.
            using (var fileStream = File.Create(filePath))
            {
                using (var context = new LdiReportDataContext(model))
                {
                    var exportService = new ExportService();

                    // 65001 is the Windows code page number for UTF-8, matching the encoding name
                    // passed alongside it.
                    exportService.Export(context, fileStream, 0, 65001, "UTF-8");
                }
            }
            return new FileDto(temporaryFileName, model.MimeType, fileToken);
        }

        /// <summary>
        /// Runs this read-only listing with the ambient transaction suppressed.
        /// </summary>
        [UnitOfWork(TransactionScopeOption.Suppress, IsolationLevel.ReadUncommitted)]
        [HttpPost]
        public async Task<PagedResultDto<PersonControlRecordDto>> GetPeopleEvaluatedByControlForUIList(PersonControlRecordListInput input)
        {
            // Each filter applies only when its input is set. An EvalResult strictly between
            // Passed and Undefined matches on ApprovalResult. Undefined selects alerted rows that
            // have no evaluation result yet. Passed or lower adds no result filter.
            var query = personControlRecordRepository.GetAll()
                .WhereIf(input.ControlRecordId != null && input.ControlRecordId > 0, r => r.ControlRecord.Id == input.ControlRecordId)
                .WhereIf(input.EvalResult > EvaluationResultType.Passed && input.EvalResult < EvaluationResultType.Undefined,
                e => e.EvaluationResult.ApprovalResult == input.EvalResult)
                .WhereIf(input.EvalResult == EvaluationResultType.Undefined, e  => e.HasAlert && e.EvaluationResultId == null)
                .WhereIf(input.SystemResult != null && input.SystemResult != MatchResult.Undefined, e => e.EvaluationResult.SystemResult == input.SystemResult)
                .WhereIf(input.RejectReasonId != null && input.RejectReasonId > 0, e => e.EvaluationResult.RejectReasonId == input.RejectReasonId);
            var count = await query.CountAsync();
            query = query.OrderBy(input.Sorting).PageBy(input);
            var list = await query.ToListAsync();
            return new PagedResultDto<PersonControlRecordDto>(count, list.MapTo<List<PersonControlRecordDto>>());
        }

        /// <summary>
        /// Only queues the run: it issues a "TB-&lt;configId&gt;-" task token and enqueues a
        /// low-priority job that carries the tenant, user, config and token. The method returns
        /// before the control is processed.
        /// </summary>
        [HttpPost]
        [AbpAuthorize("Ldi.Tenant.Ui", "Ldi.Tenant.Ui.Config")]
        public async Task LaunchBatchControlProcess(EntityDto input)
        {
            try
            {
                // GetTenantId throws when the session has no tenant, and that failure is caught
                // and reported like the others.
                var tenantId = AbpSession.GetTenantId();
                var batchControlConfig = await batchControlConfigRepository.LoadAsReadOnly(input.Id);
                var taskUid = this.taskStatusService.CreateToken("TB-" + batchControlConfig.Id + "-");
                await backgroundJobManager.EnqueueAsync<OnRunLdiControlBatchJob, OnRunLdiControlBatchJobArgs>(new OnRunLdiControlBatchJobArgs() { Command = LdiControlBatchCommand.ByConfigIdWithUpdateFullRecords, BatchControlId = input.Id, TenantId = tenantId, UserId = AbpSession.GetUserId(), TaskUid = taskUid }, priority: BackgroundJobPriority.Low);
            }
            catch (Exception e)
            {
                Logger.Error(plainTextLogger + " METHOD: CreateOrUpdateControlConfig", e);
                throw new UserFriendlyException(string.Format(L("TheBatchControlXoutOfYwasRecalculationFailUnexpectedly"), input.Id));
            }
        }

        /// <summary>
        /// Queues the report job for one run record, then records an alerts-file entry for the
        /// tenant on the host side.
        /// </summary>
        [HttpPost]
        public async Task LaunchBatchExportProcess(BatchControlExportLaunchInput input)
        {
            try
            {
                var tenantId = AbpSession.GetTenantId();
                var batchControlRecord = await batchControlRecordRepository.LoadAsReadOnly(input.Id, r => r.BatchControlConfig);
                var job = new BatchReportJobArgs { tenantId = tenantId, ControlId = input.ControlId, BatchControlRecordId = input.Id };
                // The value stored as fileName is the string EnqueueAsync returns for the queued
                // job.
                var fileName = await backgroundJobManager.EnqueueAsync<BatchControlReportJob, BatchReportJobArgs>(job);
                using (CurrentUnitOfWork.SetTenantId(null))
                {
                    // The tenant id captured from the session before the scope switch is passed
                    // explicitly, because the unit of work is now host-scoped.
                    InsertClientAlertsFile(tenantId, batchControlRecord, fileName);
                }
            }
            catch (Exception e)
            {
                Logger.Error(plainTextLogger + " METHOD: CreateOrUpdateControlExportConfiguration", e);
                throw new UserFriendlyException(string.Format(L("TheBatchControlReportNotCreatedProperlyPleaseReviewConfigurationAndTryAgain")));
            }
        }

        [HttpPost]
        public async Task RecoverBatchControlConfig(EntityDto input)
        {
            // The row to recover is soft-deleted: the soft-delete filter is lifted to read it.
            BatchControlConfig getEntity;
            using (CurrentUnitOfWork.DisableFilter(AbpDataFilters.SoftDelete))
                getEntity = await batchControlConfigRepository.LoadAsReadOnly(input.Id);
            // Clearing the flag makes the config visible again to queries that keep the default
            // soft-delete filter.
            using (var _ = CurrentUnitOfWork.SetTenantId(null))
            {
                getEntity.IsDeleted = false;
            }
            await batchControlConfigRepository.UpdateAsync(getEntity);
        }

        /// <summary>
        /// Stores the new schedule on the config, then registers the recurring job using the Cron
        /// expression from the input.
        /// </summary>
        [HttpPost]
        [AbpAuthorize("Ldi.Tenant.Ui", "Ldi.Tenant.Ui.Config")]
        public async Task ScheduleBatchControlProcess(BatchControlConfigScheduleInput input)
        {
            var tenantId = AbpSession.GetTenantId();
            var userId = AbpSession.GetUserId();
            // This read-only load with the export configuration supplies config.Id for the job,
            // and the tracked entity below takes the schedule change.
            var config = await batchControlConfigRepository.LoadAsReadOnlyUsingDbContext(input.Id, r => r.BatchControlExportConfiguration);
            var entity = await batchControlConfigRepository.LoadAsGetOrCreateAsync(input.Id);
            using (var _ = CurrentUnitOfWork.SetTenantId(null))
            {
                // The whole schedule object is replaced from the input rather than merged field by
                // field.
                entity.BatchControlSchedule = input.MapTo<BatchControlConfigSchedule>();
                await batchControlConfigRepository.UpdateAsync(entity);
            }
            // Tenant and user are the values captured at the start of the call, not read from the
            // host-scoped unit of work.
            ScheduleRecurringJob(tenantId, userId, config.Id, input.Cron);
        }
    }
}
