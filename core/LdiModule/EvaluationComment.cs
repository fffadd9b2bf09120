using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// A comment (이의 신청) a user left on an evaluation.
    /// </summary>
    public class EvaluationComment : Entity<long>
    {
        public int TenantId { get; set; }
        public long EvaluationId { get; set; }
        public long UserId { get; set; }
        public string Text { get; set; }
    }
}
