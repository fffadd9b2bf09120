using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
    /// <summary>
    /// The matches part of an evaluation's detail screen.
    /// </summary>
    public class EvaluationDetailsMatches
    {
        public List<EvaluationMatchDto> Matches { get; set; }
    }
}
