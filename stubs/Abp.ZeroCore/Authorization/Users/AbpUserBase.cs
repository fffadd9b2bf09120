// Stand-in for Abp.Zero.Common's AbpUserBase (package Abp.ZeroCore, not served here).
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Abp.Authorization.Users
{
    /// <summary>
    /// A user of the host (TenantId null) or of a tenant.
    /// </summary>
    public abstract class AbpUserBase : FullAuditedEntity<long>, IMayHaveTenant, IPassivable
    {
        public virtual int? TenantId { get; set; }

        public virtual string UserName { get; set; }

        public virtual string Name { get; set; }

        public virtual string Surname { get; set; }

        public virtual string EmailAddress { get; set; }

        public virtual bool IsActive { get; set; }

        protected AbpUserBase()
        {
            IsActive = true;
        }
    }
}
