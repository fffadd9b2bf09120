using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// The matched record of a match result.
    /// </summary>
    [Owned]
    public class EvaluationMatchResultPag
    {
        public string Name { get; set; }
    }
}
