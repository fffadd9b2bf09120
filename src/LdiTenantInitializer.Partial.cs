/*
 * Keeps the unit-of-work manager and a ComplianceDbContextFactory for the tenant initializer.
 * CreateDbContextAsync passes the factory's new context straight through, and CurrentUnitOfWork
 * reads the manager's current unit of work at each access.
 */
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule
{
    public partial class LdiTenantInitializer
    {
        private readonly ComplianceDbContextFactory dbContextFactory;

        public LdiTenantInitializer(IUnitOfWorkManager unitOfWorkManager, ComplianceDbContextFactory dbContextFactory)
        {
            UnitOfWorkManager = unitOfWorkManager;
            this.dbContextFactory = dbContextFactory;
        }

        protected IUnitOfWorkManager UnitOfWorkManager { get; }

        protected IActiveUnitOfWork CurrentUnitOfWork => UnitOfWorkManager.Current;

        /// <summary>
        /// A new context, owned by the caller, on the database of the current tenant.
        /// </summary>
        protected Task<ComplianceDbContext> CreateDbContextAsync()
        {
            return dbContextFactory.CreateAsync();
        }
    }
}
