/*
 * Entity for one alert of a source kind batch control, keyed by a string Id. It links the control,
 * the evaluation that raised it and its attachments. It also records the checks made and the
 * treatment status, retention and conclusion dates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// An alert raised by a batch control for one source kind, with its evaluation and treatment.
    /// </summary>
    public class SourceKindBatchControlAlert : Entity<string>
    {
        public long SourceKindBatchControlId { get; set; }
        [ForeignKey(nameof(SourceKindBatchControlId))]
        public virtual SourceKindBatchControl SourceKindBatchControl { get; set; }
        public long EvaluationId { get; set; }
        [ForeignKey(nameof(EvaluationId))]
        public virtual Evaluation Evaluation { get; set; }
        /// <summary>
        /// Starts as an empty list, so attachments can be added to a new alert without a null
        /// check.
        /// </summary>
        public virtual ICollection<SourceKindBatchControlAlertAttachment> SourceKindBatchControlAlertAttachments { get; set; } = new List<SourceKindBatchControlAlertAttachment>();

        /// <summary>
        /// These fields share their names with SourceKindBatchControl but are columns of the alert
        /// itself, so later changes to the control row do not alter them.
        /// </summary>
        public int KindId { get; set; }
        public string Email { get; set; }
        public DateTime? LastAlertDate { get; set; }
        public int MilestoneAccumulator { get; set; }
        public int MilestoneLimit { get; set; }
        public int MilestonePeriod { get; set; }
        public decimal MilestonePercent { get; set; }

        public long? ObjectId { get; set; }
        public string TypeCode { get; set; }
        public bool ReportCheck { get; set; }
        public bool ContractCheck { get; set; }
        /// <summary>
        /// TreatmentStatus is a plain int with no enum here; its values are set by the code that
        /// handles the alert.
        /// </summary>
        public int TreatmentStatus { get; set; }
        public DateTime? TreatmentRetentionDate { get; set; }
        public DateTime? TreatmentConclusionDate { get; set; }
    }
}
