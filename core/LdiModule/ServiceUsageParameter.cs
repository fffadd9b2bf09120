/*
 * Entity row holding one named parameter value, linked to a service usage through ServiceUsageId.
 */
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    public class ServiceUsageParameter : Entity<long>
    {
        public long ServiceUsageId { get; set; }

        public string ParameterName { get; set; }

        public string ParameterValueClient { get; set; }
    }
}
