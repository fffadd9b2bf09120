// Stand-in for Abp.Zero.Common's Edition entity (package Abp.ZeroCore, not served here).
using Abp.Domain.Entities.Auditing;

namespace Abp.Application.Editions
{
    /// <summary>
    /// An edition that tenants subscribe to.
    /// </summary>
    public class Edition : FullAuditedEntity
    {
        public virtual string Name { get; set; }

        public virtual string DisplayName { get; set; }
    }
}
