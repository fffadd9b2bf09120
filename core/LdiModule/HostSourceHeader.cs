/*
 * One header, a name and value pair, of a host source, linked by HostSourceId.
 */
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    public class HostSourceHeader : Entity<int>
    {
        public int HostSourceId { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
