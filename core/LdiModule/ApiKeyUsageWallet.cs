using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// The credits an API key of a tenant holds for one outside service.
    /// </summary>
    public class ApiKeyUsageWallet : Entity<long>, IMayHaveTenant
    {
        public int? TenantId { get; set; }

        public int ExternalServiceId { get; set; }

        public long ApiKeyUsageId { get; set; }

        public int NumberOfCredits { get; set; }
    }
}
