/*
 * Entity of one transaction with an external service, recording the intervention kind, the service
 * used and its usages.
 */
using System.Collections.Generic;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    public class ExternalServiceTransaction : Entity<long>
    {
        public ExternalServiceTransaction()
        {
            // Starts with an empty usage list so usages can be added without a null check.
            ServiceUsages = new List<ServiceUsage>();
        }

        public ICollection<ServiceUsage> ServiceUsages { get; set; }

        public Interventions Intervention { get; set; }

        public Services Service { get; set; }
    }
}
