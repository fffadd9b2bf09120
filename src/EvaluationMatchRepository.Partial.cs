/*
 * Reads an evaluation's match rows through a context the caller supplies and maps them to DTOs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.ObjectMapping;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.LdiModule.Evaluations;

namespace Peltafen.Compliance.LdiModule
{
    public partial class EvaluationMatchRepository
    {
        /// <summary>
        /// Starts as the null mapper, so GetListAsync depends on property injection having replaced
        /// it with a real mapper.
        /// </summary>
        public IObjectMapper ObjectMapper { get; set; } = NullObjectMapper.Instance;

        /// <summary>
        /// The matches of an evaluation, with each hit parsed and the labels gathered.
        /// </summary>
        public async Task<List<EvaluationMatchDto>> GetListAsync(ComplianceDbContext cntx, long evalId)
        {
            // Read without tracking, as the rows are only mapped and never saved through cntx.
            var matches = await cntx.EvaluationMatches
                .AsNoTracking()
                .Where(x => x.EvaluationId == evalId)
                .ToListAsync();

            return ObjectMapper.Map<List<EvaluationMatchDto>>(matches);
        }
    }
}
