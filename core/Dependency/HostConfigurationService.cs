/*
 * Finds a host source by a fixed name chosen by the type of the search terms and returns it as a
 * DTO. The lookup runs in its own unit of work, with the unit-of-work manager and repository
 * resolved from the container and released afterwards.
 */
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Peltafen.Compliance.LdiModule;
using Peltafen.Compliance.LdiModule.SearchEngines.Packs.Ecuador;

namespace Peltafen.Compliance.Dependency
{
    /// <summary>
    /// Finds the configured host source that answers a search.
    /// </summary>
    public class HostConfigurationService
    {
        public HostSourceDto FindSource(EcuadorAntecedentesPenalesPackSearchTerms terms)
        {
            return FindSource("AntecedentesPenalesPack");
        }

        public HostSourceDto FindSource(EcuadorProcesosJudicialesPackSearchTerms terms)
        {
            return FindSource("ProcesosJudicialesPack");
        }

        /// <summary>
        /// The host source of that name, or null when none is configured.
        /// </summary>
        private static HostSourceDto FindSource(string name)
        {
            using (var unitOfWorkManager = IocManager.Instance.ResolveAsDisposable<IUnitOfWorkManager>())
            using (var repository = IocManager.Instance.ResolveAsDisposable<IRepository<HostSource>>())
            using (var uow = unitOfWorkManager.Object.Begin())
            {
                // Takes the first source whose Name equals the text. The DTO is filled before the
                // unit of work ends, while the entity is still readable.
                var source = repository.Object.FirstOrDefault(s => s.Name == name);
                // Complete runs only when the query returns; if the query throws, the unit of work
                // is disposed without completing.
                uow.Complete();

                return source == null ? null : new HostSourceDto { Id = source.Id, Name = source.Name, SourceName = source.SourceName, FriendlyName = source.FriendlyName };
            }
        }
    }
}
