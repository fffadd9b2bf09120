using System.Threading.Tasks;
using Abp.Dependency;

namespace Peltafen.Compliance.MultiTenancy
{
    /// <summary>
    /// Sets up the data of a new tenant; the initializers run by ascending <see cref="Order"/>.
    /// </summary>
    public interface ITenantInitializer : ITransientDependency
    {
        int Order { get; }

        Task InitializeTenantAsync(int fromTenantId, int toTenantId);
    }
}
