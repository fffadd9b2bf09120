// Stand-in for Abp.Zero.Common's TenantFeatureSetting entity (package Abp.ZeroCore, not served here).
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Abp.MultiTenancy
{
    /// <summary>
    /// The value of a feature for one tenant, overriding the feature's default.
    /// </summary>
    public class TenantFeatureSetting : CreationAuditedEntity<long>, IMustHaveTenant
    {
        public virtual int TenantId { get; set; }

        public virtual string Name { get; set; }

        public virtual string Value { get; set; }

        public TenantFeatureSetting()
        {
        }

        public TenantFeatureSetting(int tenantId, string name, string value)
        {
            TenantId = tenantId;
            Name = name;
            Value = value;
        }
    }
}
