/*
 * Reads and writes a tenant's search presets, which are the SearchConfiguration rows with a null
 * Key, as opposed to keyed persistent values. CreateOrUpdateAsync loads an existing preset through
 * GetPresetAsync, so an id from another tenant, or of a keyed row, throws EntityNotFoundException
 * instead of being overwritten. GetDefaultWithCreationAsync returns a default preset and inserts
 * an enabled one named "Default" when the tenant has none.
 */
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.LdiModule.Configuration.Dto;

namespace Peltafen.Compliance.LdiModule
{
    public static class SearchConfigurationRepositoryExtensions
    {
        /// <summary>
        /// Creates the tenant's preset when the input has no id, otherwise updates it.
        /// </summary>
        public static async Task<SearchConfiguration> CreateOrUpdateAsync(this IRepository<SearchConfiguration, long> repository, SearchConfigurationEditInput input, int tenantId)
        {
            // An Id of 0, the default for long, means a new preset. Any other id must name one of
            // this tenant's presets.
            var entity = input.Id == default
                ? new SearchConfiguration { TenantId = tenantId }
                : await repository.GetPresetAsync(input.Id, tenantId);

            // Only these four fields come from the input, so IsDefault, IsPersistent, IsPrivate
            // and Key keep their stored values on update.
            entity.Name = input.Name;
            entity.Enabled = input.Enabled;
            entity.SourceMapping = input.SourceMapping;
            entity.CountryId = input.CountryId;

            return await repository.InsertOrUpdateAsync(entity);
        }

        /// <summary>
        /// The tenant's default preset; one is created when the tenant has none.
        /// </summary>
        public static async Task<SearchConfiguration> GetDefaultWithCreationAsync(this IRepository<SearchConfiguration, long> repository, int tenantId)
        {
            // Key == null leaves out the persistent keyed configurations, which are stored in the
            // same table.
            var entity = await repository.GetAll().FirstOrDefaultAsync(x => x.TenantId == tenantId && x.Key == null && x.IsDefault);

            return entity ?? await repository.InsertAsync(new SearchConfiguration { TenantId = tenantId, Name = "Default", Enabled = true, IsDefault = true });
        }

        /// <summary>
        /// The tenant's preset with the given id.
        /// </summary>
        public static async Task<SearchConfiguration> GetPresetAsync(this IRepository<SearchConfiguration, long> repository, long id, int tenantId)
        {
            var entity = await repository.GetAll().FirstOrDefaultAsync(x => x.Id == id && x.TenantId == tenantId && x.Key == null);

            return entity ?? throw new EntityNotFoundException(typeof(SearchConfiguration), id);
        }
    }
}
