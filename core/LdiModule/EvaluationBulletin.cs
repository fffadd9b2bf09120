/*
 * Entity of one bulletin kept with an evaluation. It holds the bulletin's Data, extension Ext,
 * FileNo, TermTexts and Motto. It is linked to the evaluation by EvaluationId and to a source kind
 * by KindId.
 */
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// A bulletin (source document) kept with an evaluation.
    /// </summary>
    public class EvaluationBulletin : Entity<long>
    {
        public long EvaluationId { get; set; }
        public int TenantId { get; set; }
        public int KindId { get; set; }
        public string Data { get; set; }
        public string Ext { get; set; }
        public string FileNo { get; set; }
        public string TermTexts { get; set; }
        public string Motto { get; set; }
    }
}
