/*
 * Ids of the evaluations whose history GetEvaluationHistoryAsPdf exports.
 */
namespace Peltafen.Compliance.LdiModule.Evaluations
{
    public class EvaluationHistoryInput
    {
        public long[] Ids { get; set; }
    }
}
