/*
 * Exposes the stored service endpoints as a query, with each endpoint's ExternalService loaded
 * eagerly. The query runs only when enumerated. Each read of the property builds a fresh query
 * over the injected repository.
 */
using System.Linq;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Peltafen.Compliance.LdiModule;

namespace Peltafen.Compliance.SettingsModels
{
    public class ExternalServicesSettingsRepository : ITransientDependency
    {
        private readonly IRepository<ExternalServiceEndpoint> endpointRepository;

        public ExternalServicesSettingsRepository(IRepository<ExternalServiceEndpoint> endpointRepository)
        {
            this.endpointRepository = endpointRepository;
        }

        /// <summary>
        /// The stored endpoints with their charged service.
        /// </summary>
        public IQueryable<ExternalServiceEndpoint> ExternalServiceEndpoints => endpointRepository.GetAllIncluding(e => e.ExternalService);
    }
}
