/*
 * Resolves evaluators through ABP's IoC container and creates complex evaluator builders directly.
 * BuildEvaluator returns whatever registration the container holds for T, so its lifetime follows
 * that registration.
 */
using Abp.Dependency;
using Peltafen.Compliance.EvaluatorInterfaces;
using Peltafen.Compliance.EvaluatorInterfaces.PersonEvaluation;

namespace Peltafen.Compliance.Evaluators.PersonEvaluator
{
    public class PersonEvaluatorFactory : IPersonEvaluatorFactory, ITransientDependency
    {
        private readonly IIocResolver iocResolver;

        public PersonEvaluatorFactory(IIocResolver iocResolver)
        {
            this.iocResolver = iocResolver;
        }

        public T BuildEvaluator<T>() where T : IEvaluator
        {
            return iocResolver.Resolve<T>();
        }

        public ComplexEvaluatorBuilder BuildComplexEvaluator()
        {
            return new ComplexEvaluatorBuilder();
        }
    }
}
