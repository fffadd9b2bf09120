using System;
using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// The treatment registered for an alert, with the labels and the corrected match names.
    /// </summary>
    public class SourceKindBatchControlAlertInput
    {
        public string Id { get; set; }
        public string[] Labels { get; set; }
        public long ObjectId { get; set; }
        public string TypeCode { get; set; }
        public bool ReportCheck { get; set; }
        public bool ContractCheck { get; set; }
        public int TreatmentStatus { get; set; }
        public DateTime? TreatmentRetentionDate { get; set; }
        public DateTime? TreatmentConclusionDate { get; set; }
        public List<SourceKindBatchControlAlertMatchInput> Matches { get; set; } = new List<SourceKindBatchControlAlertMatchInput>();
    }
}
