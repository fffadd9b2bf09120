// Stand-in for Abp.Zero.Common's IDbPerTenantConnectionStringResolver (package Abp.ZeroCore, not served here).
using System.Threading.Tasks;
using Abp.Domain.Uow;

namespace Abp.MultiTenancy
{
    /// <summary>
    /// Gives a tenant's own connection string, or the default one when the tenant has none.
    /// </summary>
    public interface IDbPerTenantConnectionStringResolver : IConnectionStringResolver
    {
        string GetNameOrConnectionString(DbPerTenantConnectionStringResolveArgs args);

        Task<string> GetNameOrConnectionStringAsync(DbPerTenantConnectionStringResolveArgs args);
    }
}
