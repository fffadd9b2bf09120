using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// The traceability subject (ObjectId) that an alert treatment registers for an evaluated client.
    /// </summary>
    public class TraceabilitySubject : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }
        public long ObjectId { get; set; }
        public string ClientName { get; set; }
        public long? ClientId { get; set; }
    }
}
