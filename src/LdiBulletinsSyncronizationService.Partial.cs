/*
 * Constructor and injected services of the bulletin synchronization service: the unit-of-work
 * manager, the tenant manager, and the repositories for host bulletin countries, country regions
 * and terms. Each is kept in a get-only property for the class's other members to use.
 */
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Peltafen.Compliance.MultiTenancy;

namespace Peltafen.Compliance.LdiModule
{
    public partial class LdiBulletinsSyncronizationService
    {
        public LdiBulletinsSyncronizationService(
            IUnitOfWorkManager unitOfWorkManager,
            TenantManager tenantManager,
            IRepository<HostBulletinsCountry> hostBulletinsCountryRepository,
            IRepository<HostBulletinsCountryRegion> hostBulletinsCountryRegionRepository,
            IRepository<HostBulletinsTerm> hostBulletinsTermRepository)
        {
            UnitOfWorkManager = unitOfWorkManager;
            TenantManager = tenantManager;
            HostBulletinsCountryRepository = hostBulletinsCountryRepository;
            HostBulletinsCountryRegionRepository = hostBulletinsCountryRegionRepository;
            HostBulletinsTermRepository = hostBulletinsTermRepository;
        }

        /// <summary>
        /// Runs first among host data synchronization services.
        /// </summary>
        public int Order => 1;

        protected IUnitOfWorkManager UnitOfWorkManager { get; }

        /// <summary>
        /// This is read on each access, so it gives the unit of work active when it is used, not
        /// when the service was built. ABP's manager returns null here when no unit of work is
        /// active.
        /// </summary>
        protected IActiveUnitOfWork CurrentUnitOfWork => UnitOfWorkManager.Current;

        protected TenantManager TenantManager { get; }

        protected IRepository<HostBulletinsCountry> HostBulletinsCountryRepository { get; }

        protected IRepository<HostBulletinsCountryRegion> HostBulletinsCountryRegionRepository { get; }

        protected IRepository<HostBulletinsTerm> HostBulletinsTermRepository { get; }
    }
}
