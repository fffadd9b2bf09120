using System;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Peltafen.Compliance.LdiModule.Batch;

namespace Peltafen.Compliance.LdiModule.Settings
{
    /// <summary>
    /// Gives the Elasticsearch settings of the sources and hosts: the stored endpoint whose slug is
    /// the host (or source type) name, with the index searched there.
    /// </summary>
    public class ElasticSeachSettingsService : ITransientDependency
    {
        private readonly IRepository<ExternalServiceEndpoint> endpointRepository;

        public ElasticSeachSettingsService(IRepository<ExternalServiceEndpoint> endpointRepository)
        {
            this.endpointRepository = endpointRepository;
        }

        /// <summary>
        /// Whether the source type is a known source.
        /// </summary>
        public bool CheckSourceIfIsFuente(SourceType sourceType)
        {
            return Enum.IsDefined(sourceType);
        }

        /// <summary>
        /// The settings of the source's data refresh; null when none are stored.
        /// </summary>
        public Task<ElasticSeachSettings> GetSettingHrAsync(SourceType sourceType)
        {
            return GetSettingAsync(sourceType.ToString()).ExecuteAsync();
        }

        public ElasticSeachSettingsQuery GetSettingAsync(string hostType)
        {
            return new EndpointSettingsQuery(endpointRepository, hostType);
        }

        /// <summary>
        /// Reads the endpoint as soon as it is executed, so that lookups started together do not
        /// share the unit of work's DbContext at once.
        /// </summary>
        private class EndpointSettingsQuery : ElasticSeachSettingsQuery
        {
            private readonly IRepository<ExternalServiceEndpoint> endpointRepository;

            private readonly string hostType;

            public EndpointSettingsQuery(IRepository<ExternalServiceEndpoint> endpointRepository, string hostType)
            {
                this.endpointRepository = endpointRepository;
                this.hostType = hostType;
            }

            public override Task<ElasticSeachSettings> ExecuteAsync()
            {
                var endpoint = endpointRepository.FirstOrDefault(e => e.Slug == hostType);
                return Task.FromResult(endpoint == null ? null : new ElasticSeachSettings { HostId = hostType, Main = endpoint });
            }
        }
    }
}
