using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// What the matching found for a match; Pag holds the matched record.
    /// </summary>
    [Owned]
    public class EvaluationMatchResult
    {
        public EvaluationMatchResultPag Pag { get; set; }
    }
}
