/*
 * Host-side application service for managing host sources and source kinds through repositories
 * and the current unit of work. The create-or-update methods map the input to an entity and insert
 * or update it. When the input has no id, they save and then load the entity's navigations, so the
 * returned DTO carries them. Deletes run inside a nested transaction and remove dependents before
 * the parent. Deleting a kind deletes each of its sources by calling DeleteHostSource.
 * ToggleSourceEnabled flips a source's IsActive and gives every enumerated child the same new
 * value.
 */
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.MultiTenancy;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Threading.Tasks;
using Peltafen.Compliance.LdiModule.Core.Constants;
using Peltafen.Compliance.LdiModule.Core.Extensions;
using Peltafen.Compliance.LdiModule.Dto;

namespace Peltafen.Compliance.LdiModule.Host
{
    [MultiTenancySide(MultiTenancySides.Host)]
    public partial class LdiHostConfigurationApplicationService : LdiApplicationServiceBase, ILdiHostConfigurationApplicationService
    {
        public LdiHostConfigurationApplicationService(LdiSourcesSyncronizationService sourcesSyncronizationService)
        {
        }

        [HttpPost]
        [AbpAuthorize("Ldi.Host", "Ldi.Host.Sources")]
        public async Task<HostSourceDto> CreateOrUpdateHostSource(HostSourceEditInput input)
        {
            // True when the input carries the default id, meaning a new source. Only then are the
            // changes saved and the navigations loaded. For an update, the DTO is mapped straight
            // from the entity returned by InsertOrUpdateAsync.
            var changesIsPersisted = input.Id == default;
            var hostSource = await _sources.InsertOrUpdateAsync(input.MapTo<HostSource>());

            if (changesIsPersisted)
            {
                // Saves first, so the loads below run against a stored row.
                await CurrentUnitOfWork.SaveChangesAsync();
                await _sources.EnsureCollectionLoadedAsync(hostSource, e => e.Addresses);
                await _sources.EnsureCollectionLoadedAsync(hostSource, e => e.FileSignature);
                await _sources.EnsureCollectionLoadedAsync(hostSource, e => e.Files);
                await _sources.EnsureCollectionLoadedAsync(hostSource, e => e.Headers);
                await _sources.EnsurePropertyLoadedAsync(hostSource, e => e.Kind);
                await _sources.EnsureCollectionLoadedAsync(hostSource, e => e.Sends);
            }

            return hostSource.MapTo<HostSourceDto>();
        }

        [HttpPost]
        [AbpAuthorize("Ldi.Host", "Ldi.Host.Sources")]
        public async Task<HostSourceKindDto> CreateOrUpdateHostSourceKind(HostSourceKindEditInput input)
        {
            // Same rule as for sources: a default id means insert, and only then is HostSources
            // loaded before mapping.
            var changesIsPersisted = input.Id == default;
            var hostSourceKind = await _sourceKinds.InsertOrUpdateAsync(input.MapTo<HostSourceKind>());

            if (changesIsPersisted)
            {
                await CurrentUnitOfWork.SaveChangesAsync();
                await _sourceKinds.EnsureCollectionLoadedAsync(hostSourceKind, e => e.HostSources);
            }

            return hostSourceKind.MapTo<HostSourceKindDto>();
        }

        [HttpPost]
        [AbpAuthorize("Ldi.Host", "Ldi.Host.Sources")]
        public async Task DeleteHostSource(EntityDto input)
        {
            var hostSource = await _sources.GetAsync(input.Id);

            // The collections are loaded inside the transaction because the loops below walk them.
            // Addresses, headers, files and sends are all deleted before the source itself. Any
            // failure inside the lambda happens within the nested transaction.
            await _unitOfWorkManager.ExecuteOnNestedTransaction(async () =>
            {
                await _sources.EnsureCollectionLoadedAsync(hostSource, e => e.Addresses);
                await _sources.EnsureCollectionLoadedAsync(hostSource, e => e.Headers);
                await _sources.EnsureCollectionLoadedAsync(hostSource, e => e.Files);
                await _sources.EnsureCollectionLoadedAsync(hostSource, e => e.Sends);

                foreach (var host in hostSource.Addresses) await _hosts.DeleteAsync(host);
                foreach (var header in hostSource.Headers) await _headers.DeleteAsync(header);
                foreach (var file in hostSource.Files) await _files.DeleteAsync(file);
                foreach (var send in hostSource.Sends) await _sends.DeleteAsync(send);

                await _sources.DeleteAsync(hostSource);
            });
        }

        [HttpPost]
        [AbpAuthorize("Ldi.Host", "Ldi.Host.Sources")]
        public async Task DeleteHostSourceKind(EntityDto input)
        {
            var hostSourceKind = await _sourceKinds.GetAsync(input.Id);

            // Every source of this kind is deleted with it, as DeleteHostSource deletes one: with
            // its addresses, headers, files and sends.
            await _unitOfWorkManager.ExecuteOnNestedTransaction(async () =>
            {
                await _sourceKinds.EnsureCollectionLoadedAsync(hostSourceKind, e => e.HostSources);

                // Each call opens its own nested transaction inside this one. All sources are
                // removed before the kind.
                foreach (var source in hostSourceKind.HostSources) await DeleteHostSource(new EntityDto(source.Id));

                await _sourceKinds.DeleteAsync(hostSourceKind);
            });
        }

        [AbpAuthorize("Ldi.Host", "Ldi.Host.Sources")]
        public async Task<HostSourceEditInput> GetSourceForEdit(EntityDto input)
        {
            var hostSource = await _sources.GetEditableAsync(input.Id);

            return hostSource.MapTo<HostSourceEditInput>();
        }

        /// <summary>
        /// Unlike the other methods, this carries no AbpAuthorize attribute. It returns every kind
        /// without paging.
        /// </summary>
        public async Task<HostSourceKindDto[]> GetSourceKindsForSelect()
        {
            var all = await _sourceKinds.GetAllListAsync();

            return all.MapTo<HostSourceKindDto[]>();
        }

        [HttpPost]
        [AbpAuthorize("Ldi.Host", "Ldi.Host.Sources")]
        public async Task<PagedResultDto<HostSourceListOutput>> GetSources(HostSourceListInput input)
        {
            var query = _sources.GetAllIncluding(e => e.Kind);

            // The count is taken on the whole query before paging, so TotalCount is the full total
            // while Items holds one page. For example, with 45 sources and a page size of 10,
            // TotalCount is 45 and Items has 10 entries.
            var count = await query.CountAsync();
            var hostSources = await query
                .GetPaged(input)
                .ToListAsync();

            return new PagedResultDto<HostSourceListOutput>
            {
                Items = hostSources.MapTo<List<HostSourceListOutput>>(),
                TotalCount = count
            };
        }

        [HttpPost]
        [AbpAuthorize("Ldi.Host", "Ldi.Host.Sources")]
        public async Task<HostSourceDto> ToggleSourceEnabled(EntityDto input)
        {
            var hostSource = await _sources.GetAsync(input.Id);
            // The new state comes from the parent alone. Children are set to it rather than each
            // being flipped. For example, if the source is active and one child is already
            // inactive, both end up inactive.
            var enabled = !hostSource.IsActive;

            await _unitOfWorkManager.ExecuteOnNestedTransaction(async () =>
            {
                // Children is loaded so that EnumerateChildren has them to walk. The parent is
                // updated last, after all children.
                await _sources.EnsureCollectionLoadedAsync(hostSource, e => e.Children);

                foreach (var child in hostSource.EnumerateChildren())
                {
                    child.IsActive = enabled;

                    await _sources.UpdateAsync(child);
                }

                hostSource.IsActive = enabled;

                await _sources.UpdateAsync(hostSource);
            });

            return hostSource.MapTo<HostSourceDto>();
        }
    }
}
