using Peltafen.Compliance.EvaluatorInterfaces;

namespace Peltafen.Compliance.Evaluators.PersonEvaluator.Inputs
{
    /// <summary>
    /// Searches people in a referenced index.
    /// </summary>
    public class PartialPersonQueryParamExtention : IQueryParamExtention
    {
        public string ReferencedIndex { get; set; }
    }
}
