using Peltafen.Compliance.EvaluatorServices.Person;

namespace Peltafen.Compliance.Evaluators.PersonEvaluator
{
    /// <summary>
    /// Evaluates people against a list source reached through a remote service.
    /// </summary>
    public abstract class List1Evaluator
    {
        public abstract void BuildService<T>(IRemoteCallService<T> service);
    }
}
