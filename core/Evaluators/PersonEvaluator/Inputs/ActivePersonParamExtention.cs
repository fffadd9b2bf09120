using Peltafen.Compliance.EvaluatorInterfaces;

namespace Peltafen.Compliance.Evaluators.PersonEvaluator.Inputs
{
    /// <summary>
    /// Keeps only active people.
    /// </summary>
    public class ActivePersonParamExtention : IQueryParamExtention
    {
        public bool IsActive { get; set; }
    }
}
