namespace Peltafen.Compliance.EvaluatorInterfaces
{
    /// <summary>
    /// A parameter that narrows the query of an evaluator.
    /// </summary>
    public interface IQueryParamExtention
    {
    }
}
