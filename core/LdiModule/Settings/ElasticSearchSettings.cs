using System;
using System.Threading.Tasks;

namespace Peltafen.Compliance.LdiModule.Settings
{
    public static class ElasticSearchSettings
    {
        /// <summary>
        /// Reads the search settings of the tenant.
        /// </summary>
        public static Task<ElasticSeachSettings> CreateAsync(int tenantId)
        {
            throw new NotImplementedException("Elasticsearch searches");
        }
    }
}
