namespace Peltafen.Compliance.LdiModule
{
    public static class LdiEvaluationResult
    {
        /// <summary>
        /// The result of an evaluation: its final result (FinalResultId); Undefined for none.
        /// </summary>
        public static EvaluationResultType GetEvaluationResult(Evaluation evaluation)
        {
            return evaluation.FinalResultId.HasValue ? (EvaluationResultType)evaluation.FinalResultId.Value : EvaluationResultType.Undefined;
        }
    }
}
