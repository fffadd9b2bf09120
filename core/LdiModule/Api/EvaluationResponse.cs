using System.Collections.Generic;
using Peltafen.Compliance.LdiModule.SearchEngines;

namespace Peltafen.Compliance.LdiModule.Api
{
    public class EvaluationResponse
    {
        public long EvaluationId { get; set; }

        public long? PreviousEvaluationId { get; set; }

        public List<Hit> Matches { get; set; }

        /// <summary>
        /// Matches that the previous evaluation of the subject did not have.
        /// </summary>
        public List<Hit> NewMatches { get; set; }

        /// <summary>
        /// Matches of the previous evaluation that are no longer found.
        /// </summary>
        public List<Hit> RemovedMatches { get; set; }
    }
}
