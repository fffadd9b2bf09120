using Peltafen.Compliance.LdiModule.SearchEngines;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
    public class EvaluationMatchDto
    {
        public long Id { get; set; }
        public long EvaluationId { get; set; }
        /// <summary>
        /// The search hit, parsed from the match's Entry.
        /// </summary>
        public Hit Hit { get; set; }
        /// <summary>
        /// The matched term texts and the motto.
        /// </summary>
        public string[] Labels { get; set; }
    }
}
