/*
 * Country entity that is shared when TenantId is null and owned by one tenant otherwise;
 * ISoftDelete hides deleted rows through ABP's filter. It may link a region through
 * RelatedCountryRegionId. CloneAsTenant copies the descriptive fields into a new row for a tenant.
 */
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    public class HostBulletinsCountry : Entity<int>, IMayHaveTenant, ISoftDelete
    {
        public int? TenantId { get; set; }

        public bool IsDeleted { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string CommonName { get; set; }

        public string Abbreviation { get; set; }

        public int? RelatedCountryRegionId { get; set; }

        public HostBulletinsCountryRegion RelatedCountryRegion { get; set; }

        /// <summary>
        /// A copy of this country for the given tenant, without id or related region.
        /// </summary>
        public HostBulletinsCountry CloneAsTenant(int tenantId)
        {
            // IsDeleted is not copied either, so even a copy of a deleted country starts
            // undeleted; Id stays 0 so saving inserts a new row.
            return new HostBulletinsCountry
            {
                TenantId = tenantId,
                Code = Code,
                Name = Name,
                CommonName = CommonName,
                Abbreviation = Abbreviation
            };
        }
    }
}
