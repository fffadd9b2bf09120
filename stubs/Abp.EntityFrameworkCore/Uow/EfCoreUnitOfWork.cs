// Stand-in for Abp.EntityFrameworkCore's EfCoreUnitOfWork (package Abp.EntityFrameworkCore, not served here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace Abp.EntityFrameworkCore.Uow
{
    /// <summary>
    /// Unit of work over EF Core: one DbContext per DbContext type and connection string, created through the
    /// IoC container on first use, each in its own database transaction when the unit of work is transactional.
    /// </summary>
    public class EfCoreUnitOfWork : UnitOfWorkBase
    {
        private readonly IIocResolver _iocResolver;
        private readonly Dictionary<string, DbContext> _activeDbContexts = new Dictionary<string, DbContext>();
        private readonly Dictionary<string, IDbContextTransaction> _transactions = new Dictionary<string, IDbContextTransaction>();

        public EfCoreUnitOfWork(
            IIocResolver iocResolver,
            IConnectionStringResolver connectionStringResolver,
            IUnitOfWorkDefaultOptions defaultOptions,
            IUnitOfWorkFilterExecuter filterExecuter)
            : base(connectionStringResolver, defaultOptions, filterExecuter)
        {
            _iocResolver = iocResolver;
        }

        public IReadOnlyList<DbContext> GetAllActiveDbContexts()
        {
            return _activeDbContexts.Values.ToList();
        }

        public virtual TDbContext GetOrCreateDbContext<TDbContext>(MultiTenancySides? multiTenancySide = null)
            where TDbContext : DbContext
        {
            var connectionString = ResolveConnectionString(CreateResolveArgs<TDbContext>(multiTenancySide));
            return GetOrCreateDbContext<TDbContext>(connectionString);
        }

        public virtual async Task<TDbContext> GetOrCreateDbContextAsync<TDbContext>(MultiTenancySides? multiTenancySide = null)
            where TDbContext : DbContext
        {
            var connectionString = await ResolveConnectionStringAsync(CreateResolveArgs<TDbContext>(multiTenancySide));
            return GetOrCreateDbContext<TDbContext>(connectionString);
        }

        public override void SaveChanges()
        {
            foreach (var dbContext in GetAllActiveDbContexts())
            {
                dbContext.SaveChanges();
            }
        }

        public override async Task SaveChangesAsync()
        {
            foreach (var dbContext in GetAllActiveDbContexts())
            {
                await dbContext.SaveChangesAsync();
            }
        }

        protected override void CompleteUow()
        {
            SaveChanges();

            foreach (var transaction in _transactions.Values)
            {
                transaction.Commit();
            }
        }

        protected override async Task CompleteUowAsync()
        {
            await SaveChangesAsync();

            foreach (var transaction in _transactions.Values)
            {
                await transaction.CommitAsync();
            }
        }

        protected override void DisposeUow()
        {
            // A transaction that was not committed is rolled back when it is disposed.
            foreach (var transaction in _transactions.Values)
            {
                transaction.Dispose();
            }

            foreach (var dbContext in _activeDbContexts.Values)
            {
                _iocResolver.Release(dbContext);
            }

            _transactions.Clear();
            _activeDbContexts.Clear();
        }

        private static ConnectionStringResolveArgs CreateResolveArgs<TDbContext>(MultiTenancySides? multiTenancySide)
        {
            var args = new ConnectionStringResolveArgs(multiTenancySide);
            args["DbContextType"] = typeof(TDbContext);
            return args;
        }

        private TDbContext GetOrCreateDbContext<TDbContext>(string connectionString)
            where TDbContext : DbContext
        {
            var key = typeof(TDbContext).FullName + "#" + connectionString;
            if (_activeDbContexts.TryGetValue(key, out var activeDbContext))
            {
                return (TDbContext)activeDbContext;
            }

            // The DbContext comes from the container, so its DbContextOptions<TDbContext> are the ones the host
            // registered, and AbpSession/CurrentUnitOfWorkProvider are property-injected.
            var dbContext = _iocResolver.Resolve<TDbContext>();

            // The registered options are for the host database. A connection string that differs from the host's
            // (a tenant with a database of its own) is applied before the connection is opened.
            if (connectionString != null && connectionString.Contains('=') &&
                connectionString != ResolveConnectionString(CreateResolveArgs<TDbContext>(MultiTenancySides.Host)))
            {
                dbContext.Database.SetConnectionString(connectionString);
            }

            _activeDbContexts[key] = dbContext;

            if (Options.IsTransactional == true)
            {
                _transactions[key] = dbContext.Database.BeginTransaction(ToDataIsolationLevel(Options.IsolationLevel));
            }

            return dbContext;
        }

        private static System.Data.IsolationLevel ToDataIsolationLevel(System.Transactions.IsolationLevel? isolationLevel)
        {
            // Both enums carry the same names.
            return isolationLevel.HasValue
                ? Enum.Parse<System.Data.IsolationLevel>(isolationLevel.Value.ToString())
                : System.Data.IsolationLevel.ReadCommitted;
        }
    }
}
