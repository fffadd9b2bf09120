/*
 * Queues the batch evaluation job for one configuration through the agent launcher base, unless it
 * is already running, and only on the tenant side.
 */
using Abp.Dependency;
using Abp.MultiTenancy;

using Peltafen.Compliance.Agent;

namespace Peltafen.Compliance.LdiModule.Batch
{
    [MultiTenancySide(MultiTenancySides.Tenant)]
    public class BatchEvaluationJobLauncher : AgentJobLauncherBase,
        ITransientDependency
    {

        public void LaunchBatchControlProcessIfNotRunning(int tenantId, long userId, long batchControlConfigId)
        {
            // The default recurring job id is "Ldi-BatchControl-" followed by the config id, so
            // config 42 gives Ldi-BatchControl-42.
            LaunchBatchControlProcessIfNotRunning(tenantId, userId, $"Ldi-BatchControl-{batchControlConfigId}", batchControlConfigId);
        }

        public void LaunchBatchControlProcessIfNotRunning(int tenantId, long userId, string recurringJobId, long batchControlConfigId)
        {
            // Id is the configuration the job loads; 0 or less makes the job pick an enabled
            // configuration that is available now.
            var jobArgs = new JobArgs
            {
                TenantId = tenantId,
                UserId = userId,
                Id = batchControlConfigId
            };

            this.LaunchAgentJobIfNotRunning<BatchEvaluationAsyncBackgroundJob>(recurringJobId, jobArgs);

        }

    }
}
