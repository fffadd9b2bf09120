using System;

namespace Peltafen.Compliance.LdiModule
{
    public static class LdiEvaluationResult
    {
        /// <summary>
        /// The result of an evaluation.
        /// </summary>
        public static EvaluationResultType GetEvaluationResult(Evaluation evaluation)
        {
            throw new NotImplementedException("Online evaluations");
        }
    }
}
