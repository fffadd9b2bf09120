using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// A label given to an evaluated client of a tenant, kept by the client's name.
    /// </summary>
    public class ClientLabel : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }
        public string ClientName { get; set; }
        public string Label { get; set; }
    }
}
