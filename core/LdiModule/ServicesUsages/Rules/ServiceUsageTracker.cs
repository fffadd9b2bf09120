using Abp.Dependency;
using Abp.Domain.Repositories;

namespace Peltafen.Compliance.LdiModule.ServicesUsages.Rules
{
    /// <summary>
    /// Tracks one use of a service: whether the search succeeded, the service's availability and
    /// the time taken; Complete writes it as a ServiceUsage row.
    /// </summary>
    public class ServiceUsageTracker
    {
        private readonly Stopwatch stopwatch;
        private readonly ServiceUsage usage;

        public ServiceUsageTracker(int? tenantId, string serviceName)
        {
            usage = new ServiceUsage { TenantId = tenantId.GetValueOrDefault(), UsageCode = serviceName };
            stopwatch = Stopwatch.StartNew();
        }

        public void SetIsSuccessSearch(bool isSuccessSearch)
        {
            usage.IsSuccessSearch = isSuccessSearch;
        }

        public void SetAvailability(string availability)
        {
            usage.Availability = availability;
        }

        public void Complete()
        {
            stopwatch.Stop();
            usage.ResponseTime = stopwatch.Elapsed.TotalSeconds;

            using (var repository = IocManager.Instance.ResolveAsDisposable<IRepository<ServiceUsage, long>>())
            {
                repository.Object.Insert(usage);
            }
        }
    }
}
