/*
 * Contract for evaluators: BuildQuery turns parameter extensions into a query for candidate rows,
 * and EvaluateAsync streams result rows for one prefiltered row, using search settings keyed by
 * source.
 */
using System.Collections.Generic;
using Peltafen.Compliance.LdiModule.Settings;

namespace Peltafen.Compliance.EvaluatorInterfaces
{
    /// <summary>
    /// Evaluates rows of people against sources.
    /// </summary>
    public interface IEvaluator
    {
        IEvaluatorQuery BuildQuery(IEnumerable<IQueryParamExtention> extentions);

        IAsyncEnumerable<IDictionary<string, object>> EvaluateAsync(IDictionary<string, ElasticSeachSettings> settings, PreFilter preFilter);
    }
}
