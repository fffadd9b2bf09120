/*
 * Resolves LDI services on request from the dependency container.
 */
using Abp.Dependency;
using Peltafen.Compliance.LdiModule.Interfaces;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    public class ElasticSearchFactory : IElasticSearchFactory, ITransientDependency
    {
        private readonly IIocResolver iocResolver;

        public ElasticSearchFactory(IIocResolver iocResolver)
        {
            this.iocResolver = iocResolver;
        }

        public T GetLdiService<T>()
        {
            // The container's registration decides whether each call returns a new instance or a
            // shared one.
            return iocResolver.Resolve<T>();
        }
    }
}
