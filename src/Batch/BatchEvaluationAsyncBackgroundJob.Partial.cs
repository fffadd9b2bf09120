using System;
using System.Collections.Generic;
using Peltafen.Compliance.Crypto;
using Peltafen.Compliance.EvaluatorInterfaces;
using Peltafen.Compliance.EvaluatorInterfaces.PersonEvaluation;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public partial class BatchEvaluationAsyncBackgroundJob
    {
        /// <summary>
        /// The evaluator that searches the people in the sources.
        /// </summary>
        private IEvaluator GetElasticEvaluator(IEnumerable<HostSource> sources, IEncrypterFactory encrypterFactory, IPersonEvaluatorFactory evaluatorFactory)
        {
            throw new NotImplementedException("Batch controls");
        }
    }
}
