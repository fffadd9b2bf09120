using System;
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
        private Task<EvaluationDetailsMatches> GetEvaluationMatchesInternal(Evaluation evaluation)
        {
            throw new NotImplementedException("Batch alerts");
        }
    }
}
