/*
 * One send address of a host source, linked by HostSourceId.
 */
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    public class HostSourceSend : Entity<int>
    {
        public int HostSourceId { get; set; }

        public string Address { get; set; }
    }
}
