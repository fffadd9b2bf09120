/*
 * Paged, sorted filter for person control records; the nullable filters may be left empty, while
 * EvalResult is a non-nullable enum and always carries a value.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class PersonControlRecordListInput : PagedAndSortedResultRequestDto
    {
        public long? ControlRecordId { get; set; }
        public EvaluationResultType EvalResult { get; set; }
        public MatchResult? SystemResult { get; set; }
        public int? RejectReasonId { get; set; }
    }
}
