using System.Collections.Generic;
using System.Linq;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Counts the comments (이의 신청) of evaluations.
    /// </summary>
    public static class LdiEvaluationCommentCounter
    {
        /// <summary>
        /// Comment count by evaluation id; evaluations without comments have no entry.
        /// </summary>
        public static IDictionary<long, int> GetCommentCounter(ComplianceDbContext context, int tenantId, long[] evaluationIds)
        {
            return context.EvaluationComments
                .Where(x => x.TenantId == tenantId && evaluationIds.Contains(x.EvaluationId))
                .GroupBy(x => x.EvaluationId)
                .Select(g => new { g.Key, Count = g.Count() })
                .ToDictionary(x => x.Key, x => x.Count);
        }
    }
}
