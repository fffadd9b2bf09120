/*
 * Region entity of a country, shared when TenantId is null and owned by one tenant otherwise, and
 * soft deleted through ISoftDelete.
 */
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    public class HostBulletinsCountryRegion : Entity<int>, IMayHaveTenant, ISoftDelete
    {
        public int? TenantId { get; set; }

        public bool IsDeleted { get; set; }

        public int CountryId { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// A copy of this region for the given tenant, without id.
        /// </summary>
        public HostBulletinsCountryRegion CloneAsTenant(int tenantId)
        {
            // CountryId is copied unchanged, so the copy still points at the same country row;
            // IsDeleted is not copied and starts false.
            return new HostBulletinsCountryRegion
            {
                TenantId = tenantId,
                CountryId = CountryId,
                Code = Code,
                Name = Name
            };
        }
    }
}
