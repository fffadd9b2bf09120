/*
 * Wraps one chart, created empty so callers can fill it without a null check.
 */
namespace Peltafen.Compliance.LdiModule.Dashboard
{
    public class SituationBySourceKindOutput
    {
        public SituationBySourceKindChart Chart { get; set; } = new SituationBySourceKindChart();
    }
}
