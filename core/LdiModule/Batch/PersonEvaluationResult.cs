using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// The result given to a person evaluated in a batch control run.
    /// </summary>
    public class PersonEvaluationResult : Entity<long>
    {
        public EvaluationResultType ApprovalResult { get; set; }
        public MatchResult SystemResult { get; set; }
        public int? RejectReasonId { get; set; }
    }
}
