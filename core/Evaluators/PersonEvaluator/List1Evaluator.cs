using Peltafen.Compliance.EvaluatorServices.Person;

namespace Peltafen.Compliance.Evaluators.PersonEvaluator
{
    /// <summary>
    /// Evaluates people against a list source reached through a remote service.
    /// </summary>
    public class List1Evaluator
    {
        public object Service { get; private set; }

        public void BuildService<T>(IRemoteCallService<T> service)
        {
            Service = service;
        }
    }
}
