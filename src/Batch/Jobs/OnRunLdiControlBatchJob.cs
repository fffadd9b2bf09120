using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Abp.Dependency;

namespace Peltafen.Compliance.LdiModule.Batch.Jobs
{
    /// <summary>
    /// Runs a batch control on request, unless a run of the same control is already waiting or
    /// running.
    /// </summary>
    public class OnRunLdiControlBatchJob : AsyncBackgroundJob<OnRunLdiControlBatchJobArgs>, ITransientDependency
    {
        private readonly BatchEvaluationJobLauncher launcher;

        public OnRunLdiControlBatchJob(BatchEvaluationJobLauncher launcher)
        {
            this.launcher = launcher;
        }

        public override Task ExecuteAsync(OnRunLdiControlBatchJobArgs args)
        {
            launcher.LaunchBatchControlProcessIfNotRunning(args.TenantId, args.UserId, args.BatchControlId);
            return Task.CompletedTask;
        }
    }
}
