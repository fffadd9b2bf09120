using System.Collections.Generic;
using Peltafen.Compliance.Data.Evaluation.Fields;
using Peltafen.Compliance.EvaluatorInterfaces;
using Peltafen.Compliance.LdiModule.Settings;

namespace Peltafen.Compliance.Evaluators.PersonEvaluator
{
    public abstract class LogDbEvaluator : IEvaluator
    {
        public abstract LogDbEvaluator AddField(AttrValueLiteral field, string name = null);

        public abstract IEvaluatorQuery BuildQuery(IEnumerable<IQueryParamExtention> extentions);

        public abstract IAsyncEnumerable<IDictionary<string, object>> EvaluateAsync(IDictionary<string, ElasticSeachSettings> settings, PreFilter preFilter);
    }
}
