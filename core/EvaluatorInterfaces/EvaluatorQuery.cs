using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Peltafen.Compliance.LdiModule.Settings;

namespace Peltafen.Compliance.EvaluatorInterfaces
{
    /// <summary>
    /// Candidate rows read by one evaluator and kept by the others.
    /// </summary>
    public class EvaluatorQuery : IEvaluatorQuery
    {
        private readonly Func<IAsyncEnumerable<IDictionary<string, object>>> read;

        private readonly Func<IDictionary<string, object>, bool> keep;

        public EvaluatorQuery(Func<IAsyncEnumerable<IDictionary<string, object>>> read, Func<IDictionary<string, object>, bool> keep = null)
        {
            this.read = read;
            this.keep = keep ?? (row => true);
        }

        /// <summary>
        /// The rows of whichever query reads them, kept only when both queries keep them.
        /// </summary>
        public EvaluatorQuery And(EvaluatorQuery other)
        {
            return new EvaluatorQuery(read ?? other.read, row => keep(row) && other.keep(row));
        }

        public async Task<long> GetCountAsync(Dictionary<string, ElasticSeachSettings> settings)
        {
            long count = 0;
            await foreach (var _ in AsAsyncEnumerable())
                count++;
            return count;
        }

        public async IAsyncEnumerable<IDictionary<string, object>> AsAsyncEnumerable()
        {
            if (read == null)
                yield break;
            await foreach (var row in read())
                if (keep(row))
                    yield return row;
        }
    }
}
