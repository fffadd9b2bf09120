/*
 * Adds to the batch alerts service the current tenant id and the loading of an evaluation's stored
 * matches as DTOs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Peltafen.Compliance.LdiModule.Evaluations;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public partial class LdiBatchAlertsApplicationService
    {
        public ICcAService ccAservice { get; set; }

        private int GetCurrentTenantId()
        {
            return GetCurrentTenantIdOrCrash();
        }

        /// <summary>
        /// The matches of the evaluation, as the detail screen shows them.
        /// </summary>
        private async Task<EvaluationDetailsMatches> GetEvaluationMatchesInternal(Evaluation evaluation)
        {
            // Loads every match row of the evaluation by its id; an evaluation with none gives an
            // empty Matches list.
            var matches = await _evaluationMatchRepository.GetAllListAsync(x => x.EvaluationId == evaluation.Id);

            return new EvaluationDetailsMatches { Matches = ObjectMapper.Map<List<EvaluationMatchDto>>(matches) };
        }
    }
}
