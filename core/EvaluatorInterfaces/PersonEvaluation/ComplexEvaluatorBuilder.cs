using System.Collections.Generic;

namespace Peltafen.Compliance.EvaluatorInterfaces.PersonEvaluation
{
    /// <summary>
    /// An evaluator made of others, applied in the order they are added.
    /// </summary>
    public abstract class ComplexEvaluatorBuilder : IEvaluator
    {
        public abstract ComplexEvaluatorBuilder AddEvaluator(IEvaluator evaluator);

        public abstract IEvaluatorQuery BuildQuery(IEnumerable<IQueryParamExtention> extentions);

        public abstract IAsyncEnumerable<IDictionary<string, object>> EvaluateAsync(IDictionary<string, LdiModule.Settings.ElasticSeachSettings> settings, PreFilter preFilter);
    }
}
