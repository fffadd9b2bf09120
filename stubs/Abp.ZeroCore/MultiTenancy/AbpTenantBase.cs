// Stand-in for Abp.Zero.Common's AbpTenantBase (package Abp.ZeroCore, not served here).
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Abp.MultiTenancy
{
    /// <summary>
    /// A tenant. <see cref="ConnectionString"/> is kept as given (null: the tenant lives in the host database).
    /// </summary>
    public abstract class AbpTenantBase : FullAuditedEntity, IPassivable
    {
        public virtual string TenancyName { get; set; }

        public virtual string Name { get; set; }

        public virtual string ConnectionString { get; set; }

        public virtual bool IsActive { get; set; }
    }
}
