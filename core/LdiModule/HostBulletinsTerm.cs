/*
 * Bulletin term entity, shared when TenantId is null and owned by one tenant otherwise, and soft
 * deleted through ISoftDelete.
 */
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    public class HostBulletinsTerm : Entity<int>, IMayHaveTenant, ISoftDelete
    {
        public int? TenantId { get; set; }

        public bool IsDeleted { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// A copy of this term for the given tenant, without id.
        /// </summary>
        public HostBulletinsTerm CloneAsTenant(int tenantId)
        {
            // Id stays 0 and IsDeleted false, so saving the copy adds a new, undeleted row for the
            // tenant.
            return new HostBulletinsTerm
            {
                TenantId = tenantId,
                Code = Code,
                Name = Name,
                Description = Description
            };
        }
    }
}
