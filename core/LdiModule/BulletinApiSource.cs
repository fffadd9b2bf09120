using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// A bulletin API reached through a host source.
    /// </summary>
    public class BulletinApiSource : Entity<int>
    {
        public int HostSourceId { get; set; }
    }
}
