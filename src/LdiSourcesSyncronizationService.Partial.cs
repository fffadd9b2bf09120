/*
 * Sets up the source synchronization service with the unit-of-work manager, DatabaseHelper and a
 * ComplianceDbContextFactory for opening contexts of its own. The two CreateDbContextAndQuery
 * helpers open a context, run the caller's query on it and dispose it once the query returns. The
 * query must therefore finish reading before it returns, not hand back a deferred IQueryable.
 */
using System;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule
{
    public partial class LdiSourcesSyncronizationService
    {
        private readonly ComplianceDbContextFactory dbContextFactory;

        public LdiSourcesSyncronizationService(IUnitOfWorkManager unitOfWorkManager, ComplianceDbContextFactory dbContextFactory, DatabaseHelper databaseHelper)
        {
            UnitOfWorkManager = unitOfWorkManager;
            DatabaseHelper = databaseHelper;
            this.dbContextFactory = dbContextFactory;
        }

        protected IUnitOfWorkManager UnitOfWorkManager { get; }

        protected IActiveUnitOfWork CurrentUnitOfWork => UnitOfWorkManager.Current;

        /// <summary>
        /// Runs SQL on the host database.
        /// </summary>
        protected DatabaseHelper DatabaseHelper { get; }

        /// <summary>
        /// A new context, owned by the caller, on the database of the current tenant.
        /// </summary>
        protected Task<ComplianceDbContext> CreateDbContextAsync()
        {
            return dbContextFactory.CreateAsync();
        }

        protected async Task<T> CreateDbContextAndQueryAsync<T>(Func<ComplianceDbContext, Task<T>> query)
        {
            // The using declaration disposes the context when the method ends, after the awaited
            // query, and also if the query throws.
            using var context = await CreateDbContextAsync();
            return await query(context);
        }

        protected T CreateDbContextAndQuery<T>(Func<ComplianceDbContext, T> query)
        {
            using var context = dbContextFactory.Create();
            return query(context);
        }
    }
}
