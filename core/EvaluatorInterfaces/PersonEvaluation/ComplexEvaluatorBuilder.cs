using System.Collections.Generic;
using System.Linq;
using Peltafen.Compliance.LdiModule.Settings;

namespace Peltafen.Compliance.EvaluatorInterfaces.PersonEvaluation
{
    /// <summary>
    /// An evaluator made of others, applied in the order they are added.
    /// </summary>
    public class ComplexEvaluatorBuilder : IEvaluator
    {
        private readonly List<IEvaluator> evaluators = new List<IEvaluator>();

        public ComplexEvaluatorBuilder AddEvaluator(IEvaluator evaluator)
        {
            evaluators.Add(evaluator);
            return this;
        }

        /// <summary>
        /// The candidates one evaluator reads, kept only when every evaluator's query keeps them.
        /// </summary>
        public IEvaluatorQuery BuildQuery(IEnumerable<IQueryParamExtention> extentions)
        {
            return evaluators.Select(e => e.BuildQuery(extentions)).OfType<EvaluatorQuery>().Aggregate((a, b) => a.And(b));
        }

        /// <summary>
        /// The first evaluator's rows, each handed to the next evaluator, and so on.
        /// </summary>
        public IAsyncEnumerable<IDictionary<string, object>> EvaluateAsync(IDictionary<string, ElasticSeachSettings> settings, PreFilter preFilter)
        {
            var rows = evaluators[0].EvaluateAsync(settings, preFilter);
            foreach (var evaluator in evaluators.Skip(1))
                rows = Chain(rows, evaluator, settings, preFilter);
            return rows;
        }

        private static async IAsyncEnumerable<IDictionary<string, object>> Chain(IAsyncEnumerable<IDictionary<string, object>> rows,
            IEvaluator evaluator, IDictionary<string, ElasticSeachSettings> settings, PreFilter preFilter)
        {
            await foreach (var row in rows)
                await foreach (var result in evaluator.EvaluateAsync(settings, preFilter.For(row)))
                    yield return result;
        }
    }
}
