using System.Collections.Generic;
using System.Threading.Tasks;
using Peltafen.Compliance.LdiModule.Settings;

namespace Peltafen.Compliance.EvaluatorInterfaces
{
    /// <summary>
    /// The candidates an evaluator reads, keyed by host settings.
    /// </summary>
    public interface IEvaluatorQuery
    {
        Task<long> GetCountAsync(Dictionary<string, ElasticSeachSettings> settings);

        IAsyncEnumerable<IDictionary<string, object>> AsAsyncEnumerable();
    }
}
