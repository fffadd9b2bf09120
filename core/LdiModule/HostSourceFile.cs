/*
 * One file name of a host source, linked by HostSourceId.
 */
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    public class HostSourceFile : Entity<int>
    {
        public int HostSourceId { get; set; }

        public string Name { get; set; }
    }
}
