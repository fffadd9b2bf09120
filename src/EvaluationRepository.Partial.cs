using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule
{
    public partial class EvaluationRepository
    {
        /// <summary>
        /// The stored request JSON of an evaluation (its row shares the evaluation's Id), or null.
        /// </summary>
        public async Task<EvaluationClobData> GetClobAsync(long evaluationId)
        {
            return await (await GetDbContextAsync()).EvaluationClobData
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.Id == evaluationId);
        }
    }
}
