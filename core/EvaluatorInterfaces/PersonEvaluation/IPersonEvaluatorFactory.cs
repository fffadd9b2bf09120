/*
 * Creates evaluators by type and builders for composite evaluators.
 */
namespace Peltafen.Compliance.EvaluatorInterfaces.PersonEvaluation
{
    public interface IPersonEvaluatorFactory
    {
        T BuildEvaluator<T>() where T : IEvaluator;

        ComplexEvaluatorBuilder BuildComplexEvaluator();
    }
}
