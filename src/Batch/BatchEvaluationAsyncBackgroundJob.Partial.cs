/*
 * Gives the batch evaluation job the evaluator that searches people across the host sources it is
 * handed.
 */
using System.Collections.Generic;
using Peltafen.Compliance.Crypto;
using Peltafen.Compliance.EvaluatorInterfaces;
using Peltafen.Compliance.EvaluatorInterfaces.PersonEvaluation;
using Peltafen.Compliance.Evaluators.PersonEvaluator;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public partial class BatchEvaluationAsyncBackgroundJob
    {
        /// <summary>
        /// The evaluator that searches the people in the sources.
        /// </summary>
        private IEvaluator GetElasticEvaluator(IEnumerable<HostSource> sources, IEncrypterFactory encrypterFactory, IPersonEvaluatorFactory evaluatorFactory)
        {
            // A new evaluator on every call, holding the sources passed in.
            return new ElasticPersonEvaluator(sources);
        }
    }
}
