using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// An outside service and the credits one use of it costs.
    /// </summary>
    public class ExternalService : Entity<int>
    {
        public string Slug { get; set; }

        public int CreditsAmountPerUse { get; set; }
    }
}
