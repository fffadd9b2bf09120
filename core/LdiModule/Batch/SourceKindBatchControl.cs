/*
 * Entity holding one tenant's alert settings for a single source kind within a batch control
 * configuration. It is tied to that configuration through BatchControlConfigId. The milestone
 * accumulator, limit, period and percent sit next to the alert email and the date of the last
 * alert.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// The alert settings of a batch control for one source kind.
    /// </summary>
    public class SourceKindBatchControl : Entity<long>, IMustHaveTenant
    {
        /// <summary>
        /// IMustHaveTenant lets ABP fill TenantId and filter rows to the current tenant.
        /// </summary>
        public int TenantId { get; set; }
        public long BatchControlConfigId { get; set; }
        [ForeignKey(nameof(BatchControlConfigId))]
        public virtual BatchControlConfig BatchControlConfig { get; set; }
        public int KindId { get; set; }
        public string Email { get; set; }
        public DateTime? LastAlertDate { get; set; }
        public int MilestoneAccumulator { get; set; }
        public int MilestoneLimit { get; set; }
        public int MilestonePeriod { get; set; }
        public decimal MilestonePercent { get; set; }
    }
}
