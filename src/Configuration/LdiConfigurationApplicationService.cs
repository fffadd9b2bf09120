/*
 * Tenant-side application service for configuring client sources, which are HostSource rows of the
 * Client kind, and search configurations. Most methods read the tenant id from the session and
 * scope their queries to it. Edits go through the repositories and the current unit of work, with
 * explicit SaveChangesAsync calls where an entity is created or updated before being mapped back.
 * Deleting a client source removes dependent bulletin and API source rows before the source
 * itself, and the default search configuration cannot be deleted; SetSearchConfigurationAsDefault
 * clears the flag on the previous default.
 */
using Abp.Application.Features;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Application.Services.Dto;
using Abp.Linq.Extensions;
using Abp.Runtime.Session;
using Abp.UI;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.LdiModule.Configuration.Dto;
using Abp.MultiTenancy;
using System.Threading.Tasks;

namespace Peltafen.Compliance.LdiModule.Configuration
{
    /// <summary>
    /// Only tenant users reach this service, and AbpAuthorize lets in a caller holding either of
    /// the two listed permissions.
    /// </summary>
    [MultiTenancySide(MultiTenancySides.Tenant)]
    [AbpAuthorize("Ldi.Tenant.Ui",
                  "Ldi.Tenant.Ui.Config"
        )]
    public class LdiConfigurationApplicationService : LdiApplicationServiceBase, ILdiConfigurationApplicationService
    {

        #region fi
        private readonly IFeatureChecker _featureChecker;
        private readonly IRepository<SearchConfiguration, long> _searchConfigurationRepo;
        private readonly IRepository<HostBulletinsCountry> _hostBulletinsCountryRepo;

        public LdiConfigurationApplicationService(IFeatureChecker featureChecker,
                                            IRepository<SearchConfiguration, long> searchConfigurationRepo,
                                            IRepository<HostBulletinsCountry> hostBulletinsCountryRepo)
        {
            _featureChecker = featureChecker;
            _searchConfigurationRepo = searchConfigurationRepo;
            _hostBulletinsCountryRepo = hostBulletinsCountryRepo;
        }
        #endregion

        #region nha
        [HttpPost]
        public async Task<ClientSourceEditInput> CreateOrUpdateClientSource(ClientSourceEditInput input)
        {
            // GetTenantId throws when the session has no tenant, so this method needs a tenant
            // context.
            var tenantId = AbpSession.GetTenantId();
            // The tenant's first client source is edited; a new one is inserted only when the
            // tenant has none, so repeated calls update rather than add.
            var entity = await HostSourceRepo.FirstOrDefaultAsync(o => o.TenantId == tenantId && o.Kind == HostSourceKind.Client);
            entity ??= await HostSourceRepo.InsertAsync(new HostSource { TenantId = tenantId, KindId = HostSourceKind.Client.Id });

            entity.SetupAuth(input.Auth);
            entity.SetupDownload(input.Download);
            // Saving here writes the new or changed source before it is mapped back for the
            // caller.
            await CurrentUnitOfWork.SaveChangesAsync();
            return GetClientSourceForEdit(entity);
        }

        [HttpPost]
        public async Task<SearchConfigurationDto> CreateOrUpdateSearchConfiguration(SearchConfigurationEditInput input)
        {
            var tenantId = AbpSession.GetTenantId();
            var entity = await _searchConfigurationRepo.CreateOrUpdateAsync(input, tenantId);
            await CurrentUnitOfWork.SaveChangesAsync();
            return GetSearchConfigurationForEdit(entity);
        }

        [HttpPost]
        public async Task DeleteClientSource(EntityDto input)
        {
            var entity = await GetHostSourceByIdAsync(input.Id);
            // Only client sources may be deleted through this call; other kinds are refused with a
            // user-facing error.
            if (entity.KindId != HostSourceKind.Client.Id)
                throw new UserFriendlyException(L(L.Confirm.NotAllowed));
            // Rows depending on the source go first, bulletin sources and then API sources, so
            // none still refer to it when the source row is deleted.
            await BulletinsSourceRepo.DeleteDependedAsync(entity.Id);
            await BulletinApiSourceRepo.DeleteDependedAsync(entity.Id);
            await HostSourceRepo.DeleteAsync(entity.Id);
        }

        [HttpPost]
        public async Task DeleteSearchConfiguration(EntityDto input)
        {
            long entityId = input.Id;
            var entity = await _searchConfigurationRepo.GetAsync(entityId);
            // The default configuration is refused; another one must be made default first, which
            // clears this flag.
            if (entity.IsDefault)
                throw new UserFriendlyException(L(L.Confirm.NotAllowed));
            await _searchConfigurationRepo.DeleteAsync(entityId);
        }

        [HttpGet]
        public async Task<ClientSourceEditInput> GetClientSourceForEdit(EntityDto input)
        {
            var entity = await HostSourceRepo.GetAsync(input.Id);
            return GetClientSourceForEdit(entity);
        }

        [HttpPost]
        public async Task<PagedResultDto<ClientSourceListOutput>> GetClientSourcesForUIList(ClientSourceListInput input)
        {
            var tenantId = AbpSession.GetTenantId();
            // A left join, so a client source with no bulletin sources still shows up in the
            // list and in the total count, with counts of zero.
            var query = from hs in HostSourceRepo.GetAll()
                        where hs.TenantId == tenantId && hs.Kind == HostSourceKind.Client
                        join j in BulletinsSourceRepo.GetAll() on hs.Id equals j.HostSourceId into bss
                        from bs in bss.DefaultIfEmpty()
                        group bs by new { hs.Id, hs.Name, hs.Enabled } into g
                        select new ClientSourceListOutput
                        {
                            Id = g.Key.Id,
                            Name = g.Key.Name,
                            IsEnabled = g.Key.Enabled,
                            LdiCount = g.Count(o => o.HostKind == HostKind.LDI),
                            LblCount = g.Count(o => o.HostKind == HostKind.LBL)
                        };
            // Counts the grouped rows, one per client source, before sorting and paging.
            var totalCount = await query.CountAsync();

            // input.Sorting is a dynamic LINQ string; PageBy applies the skip and maximum result
            // count from the same input.
            var items = await query.AsNoTracking()
                                   .OrderBy(input.Sorting)
                                   .PageBy(input)
                                   .ToListAsync();

            return new PagedResultDto<ClientSourceListOutput>(totalCount, items);
        }

        public async Task<SearchConfigurationDto> GetDefaultSearchConfiguration()
        {
            var tenantId = AbpSession.GetTenantId();
            var entity = await _searchConfigurationRepo.GetDefaultWithCreationAsync(tenantId);
            // Any change made while getting or creating the default is saved before the DTO is
            // built and completed with complementary data.
            await CurrentUnitOfWork.SaveChangesAsync();
            var presetDto = GetSearchConfigurationForEdit(entity);
            await FillComplementaryDataAsync(presetDto);
            return presetDto;
        }

        public async Task<SearchConfigurationEditSettings> GetSearchConfigurationEditSettings(EntityDto input)
        {
            long id = input.Id;
            var tenantId = AbpSession.GetTenantId();
            // Loads the configuration for this tenant together with the tenant's bulletin
            // countries and client sources, so one call returns both the values and the choices
            // for editing them.
            var entity = await _searchConfigurationRepo.GetPresetAsync(id, tenantId);
            var bulletinsCountries = await _hostBulletinsCountryRepo.GetAllListAsync(o => o.TenantId == tenantId);
            var clientSources = await HostSourceRepo.GetAllListAsync(o => o.TenantId == tenantId && o.Kind == HostSourceKind.Client);

            return new SearchConfigurationEditSettings
            {
                Input = ObjectMapper.Map<SearchConfigurationEditInput>(entity),
                BulletinsCountries = ObjectMapper.Map<List<HostBulletinsCountryDto>>(bulletinsCountries),
                ClientSources = ObjectMapper.Map<List<HostSourceDto>>(clientSources)
            };
        }

        [HttpGet]
        public async Task<SearchConfigurationOption[]> GetSearchConfigurationOptions()
        {
            var entities = await _searchConfigurationRepo.GetAllListAsync();
            return ObjectMapper.Map<SearchConfigurationOption[]>(entities);
        }

        [HttpPost]
        public async Task<PagedResultDto<SearchConfigurationDto>> GetSearchConfigurations(SearchConfigurationListInput input)
        {
            var tenantId = AbpSession.GetTenantId();
            // Country is included so the mapped DTO can carry it; the total is counted on the same
            // filtered query before paging.
            var query = _searchConfigurationRepo.GetAll().Where(o => o.TenantId == tenantId).Include(o => o.Country);
            var totalCount = await query.CountAsync();

            var entities = await query.AsNoTracking()
                                      .OrderBy(input.Sorting)
                                      .PageBy(input)
                                      .ToListAsync();

            // Mapping runs in memory after the page of entities has been loaded.
            var items = entities.Select(ObjectMapper.Map<SearchConfigurationDto>).ToList();
            return new PagedResultDto<SearchConfigurationDto>(totalCount, items);
        }

        [HttpPost]
        public async Task SetSearchConfigurationAsDefault(EntityDto input)
        {
            long id = input.Id;
            var entity = await _searchConfigurationRepo.GetAsync(id);
            // The tenant keeps one default: the previous one is cleared.
            foreach (var previous in await _searchConfigurationRepo.GetAllListAsync(o => o.TenantId == entity.TenantId && o.IsDefault && o.Id != id))
                previous.IsDefault = false;
            // There is no SaveChangesAsync here: the cleared flags and the new default are written
            // together when the unit of work around the call completes.
            entity.SetAsDefault();
        }

        [HttpPost]
        public async Task<ClientSourceEditInput> ToggleClientSourceEnabled(EntityDto input)
        {
            var entity = await GetHostSourceByIdAsync(input.Id);
            // Flips the flag in place, so a second call restores the original state; the change is
            // saved with the unit of work.
            entity.IsEnabled = !entity.IsEnabled;
            return GetClientSourceForEdit(entity);
        }
        #endregion
    }
}
