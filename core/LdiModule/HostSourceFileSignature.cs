/*
 * One file signature string of a host source, linked by HostSourceId.
 */
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    public class HostSourceFileSignature : Entity<int>
    {
        public int HostSourceId { get; set; }

        public string Signature { get; set; }
    }
}
