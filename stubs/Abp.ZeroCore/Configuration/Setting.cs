// Stand-in for Abp.Zero.Common's Setting entity (package Abp.ZeroCore, not served here).
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Abp.Configuration
{
    /// <summary>
    /// A stored setting value: application (TenantId and UserId null), tenant (UserId null) or user.
    /// </summary>
    public class Setting : AuditedEntity<long>, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }

        public virtual long? UserId { get; set; }

        public virtual string Name { get; set; }

        public virtual string Value { get; set; }
    }
}
