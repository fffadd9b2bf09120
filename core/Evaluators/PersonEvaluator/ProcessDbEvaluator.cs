/*
 * Evaluator that copies the prefilter row and stamps run fields onto it. Fields are collected
 * fluently through AddField before evaluation.
 */
using System.Collections.Generic;
using System.Linq;
using Abp.Dependency;
using Peltafen.Compliance.Data.Evaluation.Fields;
using Peltafen.Compliance.EvaluatorInterfaces;
using Peltafen.Compliance.LdiModule.Settings;

namespace Peltafen.Compliance.Evaluators.PersonEvaluator
{
    /// <summary>
    /// Marks each evaluated row with the fields of the run it is stored under.
    /// </summary>
    public class ProcessDbEvaluator : IEvaluator, ITransientDependency
    {
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public ProcessDbEvaluator AddField(AttrValueLiteral field, string name = null)
        {
            // The name defaults to "ProcessId"; adding the same name again keeps the last value.
            fields[name ?? "ProcessId"] = field.Value;
            return this;
        }

        public IEvaluatorQuery BuildQuery(IEnumerable<IQueryParamExtention> extentions)
        {
            return null;
        }

        public async IAsyncEnumerable<IDictionary<string, object>> EvaluateAsync(IDictionary<string, ElasticSeachSettings> settings, PreFilter preFilter)
        {
            // The prefilter row is copied, the stored fields overwrite same-named keys, and
            // exactly one row is yielded.
            var row = new Dictionary<string, object>(preFilter.Row);
            foreach (var field in fields)
                row[field.Key] = field.Value;
            yield return row;
        }
    }
}
