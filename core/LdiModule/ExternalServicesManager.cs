using Abp.Dependency;
using Abp.Domain.Repositories;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Adds the usage rows of outside services to the current unit of work; they are written with
    /// it (or by an explicit save).
    /// </summary>
    public static class ExternalServicesManager
    {
        public static void AddServiceUsage(ServiceUsage serviceUsage)
        {
            using (var repository = IocManager.Instance.ResolveAsDisposable<IRepository<ServiceUsage, long>>())
            {
                repository.Object.Insert(serviceUsage);
            }
        }

        public static void AddServiceTransaction(ExternalServiceTransaction serviceTransaction)
        {
            using (var repository = IocManager.Instance.ResolveAsDisposable<IRepository<ExternalServiceTransaction, long>>())
            {
                repository.Object.Insert(serviceTransaction);
            }
        }
    }
}
