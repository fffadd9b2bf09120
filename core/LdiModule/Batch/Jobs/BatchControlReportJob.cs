using System;
using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Abp.Dependency;

namespace Peltafen.Compliance.LdiModule.Batch.Jobs
{
    /// <summary>
    /// Exports a run of a batch control.
    /// </summary>
    public class BatchControlReportJob : AsyncBackgroundJob<BatchReportJobArgs>, ITransientDependency
    {
        public override Task ExecuteAsync(BatchReportJobArgs args)
        {
            throw new NotImplementedException("Batch controls");
        }
    }
}
