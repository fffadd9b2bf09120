/*
 * One URL of a host source, linked by HostSourceId.
 */
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    public class HostSourceAddress : Entity<int>
    {
        public int HostSourceId { get; set; }

        public string Url { get; set; }
    }
}
