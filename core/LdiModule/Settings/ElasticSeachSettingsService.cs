using System;
using System.Threading.Tasks;
using Abp.Dependency;
using Peltafen.Compliance.LdiModule.Batch;

namespace Peltafen.Compliance.LdiModule.Settings
{
    /// <summary>
    /// Gives the Elasticsearch settings of the sources and hosts.
    /// </summary>
    public class ElasticSeachSettingsService : ITransientDependency
    {
        /// <summary>
        /// Whether the source type is a known source.
        /// </summary>
        public bool CheckSourceIfIsFuente(SourceType sourceType)
        {
            throw new NotImplementedException("Batch controls");
        }

        /// <summary>
        /// The settings of the source's data refresh; null when none are stored.
        /// </summary>
        public Task<ElasticSeachSettings> GetSettingHrAsync(SourceType sourceType)
        {
            throw new NotImplementedException("Batch controls");
        }

        public ElasticSeachSettingsQuery GetSettingAsync(string hostType)
        {
            throw new NotImplementedException("Batch controls");
        }
    }
}
