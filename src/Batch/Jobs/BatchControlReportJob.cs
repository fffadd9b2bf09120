/*
 * A background job that reads a batch control's export template id and passes it, together with
 * the tenant and the run record, to the batch exporter, whose work it awaits within the same job.
 */
using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Peltafen.Compliance.Errors;

namespace Peltafen.Compliance.LdiModule.Batch.Jobs
{
    /// <summary>
    /// Exports a run of a batch control with the control's export template.
    /// </summary>
    public class BatchControlReportJob : AsyncBackgroundJob<BatchReportJobArgs>, ITransientDependency
    {
        private readonly IRepository<BatchControlConfig, long> batchControlConfigRepository;

        private readonly BatchExporterAsyncBackgroundJob exporter;

        public BatchControlReportJob(IRepository<BatchControlConfig, long> batchControlConfigRepository, BatchExporterAsyncBackgroundJob exporter)
        {
            this.batchControlConfigRepository = batchControlConfigRepository;
            this.exporter = exporter;
        }

        public override async Task ExecuteAsync(BatchReportJobArgs args)
        {
            long? exportConfigurationId;
            // The id is read in a unit of work of its own, completed before the export starts, so
            // the export does not run inside it.
            using (var uow = UnitOfWorkManager.Begin())
            {
                exportConfigurationId = (await batchControlConfigRepository.GetAsync(args.ControlId)).ExportConfigurationId;
                await uow.CompleteAsync();
            }
            // A control with no export template throws ConfigurationException before the exporter
            // is called, which fails the job; GetAsync also throws when no control has the id.
            await exporter.ExecuteAsync(new BatchExporterArgs
            {
                TenantId = args.tenantId,
                BatchControlRecordId = args.BatchControlRecordId,
                ExportConfigurationId = exportConfigurationId
                    ?? throw new ConfigurationException($"The batch control {args.ControlId} has no export template.")
            });
        }
    }
}
