/*
 * Output of an alert in which the kind, email and milestone fields of the entity are replaced by
 * one SourceKindAlertConfig. It keeps the evaluation link, the checks and the treatment state.
 */
using System;
using Abp.Application.Services.Dto;
using Peltafen.Compliance.LdiModule.Alerts;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class SourceKindBatchControlAlertDto : EntityDto<string>
    {
        public SourceKindAlertConfig Configuration { get; set; }
        public long EvaluationId { get; set; }
        public long? ObjectId { get; set; }
        public string TypeCode { get; set; }
        public bool ReportCheck { get; set; }
        public bool ContractCheck { get; set; }
        public int TreatmentStatus { get; set; }
        public DateTime? TreatmentRetentionDate { get; set; }
        public DateTime? TreatmentConclusionDate { get; set; }
    }
}
