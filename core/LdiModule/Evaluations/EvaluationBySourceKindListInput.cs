namespace Peltafen.Compliance.LdiModule.Evaluations
{
    /// <summary>
    /// Filters and paging of the evaluation list by information source.
    /// </summary>
    public class EvaluationBySourceKindListInput : EvaluationListInput
    {
    }
}
