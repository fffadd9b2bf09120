// Stand-in for Abp.Zero.Common's AbpTenant<TUser> (package Abp.ZeroCore, not served here).
using Abp.Application.Editions;
using Abp.Authorization.Users;

namespace Abp.MultiTenancy
{
    /// <summary>
    /// A tenant with its edition.
    /// </summary>
    public abstract class AbpTenant<TUser> : AbpTenantBase
        where TUser : AbpUserBase
    {
        public virtual int? EditionId { get; set; }

        public virtual Edition Edition { get; set; }

        protected AbpTenant()
        {
            IsActive = true;
        }

        protected AbpTenant(string tenancyName, string name)
            : this()
        {
            TenancyName = tenancyName;
            Name = name;
        }
    }
}
