/*
 * An entity that groups the external service transactions of one LDI call, linked to an optional
 * API key usage.
 */
using System.Collections.Generic;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    public class LdiTransaction : Entity<long>
    {
        public LdiTransaction()
        {
            // The collection starts empty, so callers can add to it at once without a null check.
            ExternalServiceTransactions = new List<ExternalServiceTransaction>();
        }

        public ICollection<ExternalServiceTransaction> ExternalServiceTransactions { get; set; }

        public long? ApiKeyUsageId { get; set; }
    }
}
