/*
 * Tenant manager bound to the application's Tenant and User types, adding nothing to ABP's base.
 */
using Abp.MultiTenancy;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance.MultiTenancy
{
    public class TenantManager : AbpTenantManager<Tenant, User>
    {
    }
}
