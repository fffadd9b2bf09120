using System.Threading.Tasks;
using Abp.Dependency;

namespace Peltafen.Compliance.MultiTenancy
{
    /// <summary>
    /// Copies host data into the tenants' databases; the services run by ascending <see cref="Order"/>.
    /// </summary>
    public interface IHostDataSyncronizationService : ITransientDependency
    {
        int Order { get; }

        Task SyncronizeAcrossDatabasesAsync();
    }
}
