using System.Linq;
using Abp.BackgroundJobs;
using Hangfire;

namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// Launches agent jobs through Hangfire, one at a time per job id.
    /// </summary>
    public abstract class AgentJobLauncherBase
    {
        /// <summary>
        /// Enqueues the job unless a job of the same type for the same configuration is enqueued,
        /// taken by a worker or processing.
        /// </summary>
        protected void LaunchAgentJobIfNotRunning<TJob>(string recurringJobId, JobArgs args)
            where TJob : AsyncBackgroundJob<JobArgs>
        {
            var monitoring = JobStorage.Current.GetMonitoringApi();
            bool isSame(Hangfire.Common.Job job) =>
                job?.Type == typeof(TJob) && job.Args.FirstOrDefault() is JobArgs jobArgs && jobArgs.Id == args.Id && jobArgs.TenantId == args.TenantId;
            var running = monitoring.ProcessingJobs(0, int.MaxValue).Any(j => isSame(j.Value.Job))
                || monitoring.Queues().Any(q => monitoring.EnqueuedJobs(q.Name, 0, int.MaxValue).Any(j => isSame(j.Value.Job))
                    || monitoring.FetchedJobs(q.Name, 0, int.MaxValue).Any(j => isSame(j.Value.Job)));
            if (running)
                return;
            BackgroundJob.Enqueue<TJob>(job => job.ExecuteAsync(args));
        }
    }
}
