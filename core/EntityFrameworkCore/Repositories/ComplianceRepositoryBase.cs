/*
 * Abstract ABP EF Core repository base typed to ComplianceDbContext. It exposes the context
 * provider publicly and gives subclasses helpers to test, open and close the context's database
 * connection.
 */
using System.Data;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.EntityFrameworkCore;
using Abp.EntityFrameworkCore.Repositories;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.EntityFrameworkCore.Repositories
{
    /// <summary>
    /// Base of the application's repositories over <see cref="ComplianceDbContext"/>.
    /// </summary>
    public abstract class ComplianceRepositoryBase<TEntity, TKey> : EfCoreRepositoryBase<ComplianceDbContext, TEntity, TKey>
        where TEntity : class, IEntity<TKey>
    {
        protected ComplianceRepositoryBase()
        {
        }

        protected ComplianceRepositoryBase(IDbContextProvider<ComplianceDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        public IDbContextProvider<ComplianceDbContext> ComplianceDbContextProvider => DbContextProvider;

        protected bool IsDatabaseConnectionOpen()
        {
            // Only the Open state counts; Connecting, Executing, Fetching and Broken all return
            // false.
            return Context.Database.GetDbConnection().State == ConnectionState.Open;
        }

        /// <summary>
        /// A connection opened explicitly through EF Core stays open across queries until
        /// CloseDatabaseConnection is called, so calls should come in pairs.
        /// </summary>
        protected async Task OpenDatabaseConnectionAsync()
        {
            await Context.Database.OpenConnectionAsync();
        }

        protected void CloseDatabaseConnection()
        {
            Context.Database.CloseConnection();
        }
    }
}
