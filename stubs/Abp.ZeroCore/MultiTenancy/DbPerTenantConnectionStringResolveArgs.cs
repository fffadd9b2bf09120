// Stand-in for Abp.Zero.Common's DbPerTenantConnectionStringResolveArgs (package Abp.ZeroCore, not served here).
using Abp.Domain.Uow;

namespace Abp.MultiTenancy
{
    /// <summary>
    /// Connection string arguments naming the tenant (null: the host).
    /// </summary>
    public class DbPerTenantConnectionStringResolveArgs : ConnectionStringResolveArgs
    {
        public int? TenantId { get; set; }

        public DbPerTenantConnectionStringResolveArgs(int? tenantId, MultiTenancySides? multiTenancySide = null)
            : base(multiTenancySide)
        {
            TenantId = tenantId;
        }
    }
}
