using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// A bulletin list (LDI or LBL) read through a host source.
    /// </summary>
    public class BulletinsSource : Entity<int>
    {
        public int HostSourceId { get; set; }

        public HostKind HostKind { get; set; }
    }
}
