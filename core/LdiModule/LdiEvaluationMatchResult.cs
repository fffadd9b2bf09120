using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule
{
    public static class LdiEvaluationMatchResult
    {
        /// <summary>
        /// The sources, by source kind, of the matches of the first <paramref name="count"/>
        /// evaluations.
        /// </summary>
        public static Task<List<HostSourceDto>> GetSourcesBySourceKindAsync(ComplianceDbContext context, int tenantId, Evaluation[] evaluations, int count)
        {
            if (count == 0)
                return Task.FromResult(new List<HostSourceDto>());

            throw new NotImplementedException("Online evaluations");
        }
    }
}
