using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// A label a user gave to evaluations, offered again in the search form.
    /// </summary>
    public class Tag : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public long UserId { get; set; }

        public string Label { get; set; }
    }
}
