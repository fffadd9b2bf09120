using Abp.MultiTenancy;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance.MultiTenancy
{
    public class Tenant : AbpTenant<User>
    {
        /// <summary>
        /// Cache of tenant data, cleared when data that tenants read from the host changes.
        /// </summary>
        public static TenantCache Cache { get; } = new TenantCache();

        public string NotificationEmail { get; set; }

        public string NotificationSecondaryEmail { get; set; }

        public Tenant()
        {
        }

        public Tenant(string tenancyName, string name)
            : base(tenancyName, name)
        {
        }

        public Tenant(int id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
