// Stand-in for Abp.Zero.Common's AbpRole<TUser> (package Abp.ZeroCore, not served here).
using Abp.Authorization.Users;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Abp.Authorization.Roles
{
    /// <summary>
    /// Base of the application's role entity.
    /// </summary>
    public abstract class AbpRole<TUser> : FullAuditedEntity, IMayHaveTenant
        where TUser : AbpUser<TUser>
    {
        public virtual int? TenantId { get; set; }

        public virtual string Name { get; set; }

        public virtual string DisplayName { get; set; }
    }
}
