using System;
using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Abp.Dependency;

namespace Peltafen.Compliance.LdiModule.Batch.Jobs
{
    /// <summary>
    /// Runs a batch control on request.
    /// </summary>
    public class OnRunLdiControlBatchJob : AsyncBackgroundJob<OnRunLdiControlBatchJobArgs>, ITransientDependency
    {
        public override Task ExecuteAsync(OnRunLdiControlBatchJobArgs args)
        {
            throw new NotImplementedException("Batch controls");
        }
    }
}
