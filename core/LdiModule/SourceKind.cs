using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// An information source kind as a tenant uses it (active or not).
    /// </summary>
    public class SourceKind : Entity<int>
    {
        public int TenantId { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
    }
}
