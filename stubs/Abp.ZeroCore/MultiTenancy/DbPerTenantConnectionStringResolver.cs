// Stand-in for Abp.Zero.Common's DbPerTenantConnectionStringResolver (package Abp.ZeroCore, not served here).
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Transactions;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Extensions;
using Abp.Runtime.Session;
using Abp.Zero.Configuration;
using Microsoft.EntityFrameworkCore;

namespace Abp.MultiTenancy
{
    /// <summary>
    /// Reads the tenant's ConnectionString from the tenant table (host database); gives the default connection
    /// string (IAbpStartupConfiguration.DefaultNameOrConnectionString) for the host and for tenants without one.
    /// </summary>
    public class DbPerTenantConnectionStringResolver : IDbPerTenantConnectionStringResolver
    {
        private static readonly MethodInfo FindConnectionStringMethodInfo =
            typeof(DbPerTenantConnectionStringResolver).GetMethod(nameof(FindConnectionString), BindingFlags.Instance | BindingFlags.NonPublic);

        private static readonly MethodInfo FindConnectionStringAsyncMethodInfo =
            typeof(DbPerTenantConnectionStringResolver).GetMethod(nameof(FindConnectionStringAsync), BindingFlags.Instance | BindingFlags.NonPublic);

        private readonly IAbpStartupConfiguration _configuration;
        private readonly IAbpSession _abpSession;
        private readonly ICurrentUnitOfWorkProvider _currentUnitOfWorkProvider;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IIocResolver _iocResolver;
        private readonly AbpZeroConfig _zeroConfig;

        public DbPerTenantConnectionStringResolver(
            IAbpStartupConfiguration configuration,
            IAbpSession abpSession,
            ICurrentUnitOfWorkProvider currentUnitOfWorkProvider,
            IUnitOfWorkManager unitOfWorkManager,
            IIocResolver iocResolver,
            AbpZeroConfig zeroConfig)
        {
            _configuration = configuration;
            _abpSession = abpSession;
            _currentUnitOfWorkProvider = currentUnitOfWorkProvider;
            _unitOfWorkManager = unitOfWorkManager;
            _iocResolver = iocResolver;
            _zeroConfig = zeroConfig;
        }

        public string GetNameOrConnectionString(ConnectionStringResolveArgs args)
        {
            return GetNameOrConnectionString(ToDbPerTenantArgs(args));
        }

        public Task<string> GetNameOrConnectionStringAsync(ConnectionStringResolveArgs args)
        {
            return GetNameOrConnectionStringAsync(ToDbPerTenantArgs(args));
        }

        /// <summary>
        /// Reads the tenant row on every call and returns its ConnectionString exactly as stored.
        /// Abp.ZeroCore goes through its tenant cache instead: that cache decrypts the stored
        /// string and throws for a tenant id with no row. This stub returns the default connection
        /// string in that case.
        /// </summary>
        public virtual string GetNameOrConnectionString(DbPerTenantConnectionStringResolveArgs args)
        {
            if (args.TenantId.HasValue && args.MultiTenancySide != MultiTenancySides.Host)
            {
                var connectionString = (string)FindConnectionStringMethodInfo
                    .MakeGenericMethod(_zeroConfig.TenantType)
                    .Invoke(this, new object[] { args.TenantId.Value });

                if (!connectionString.IsNullOrWhiteSpace())
                {
                    return connectionString;
                }
            }

            return _configuration.DefaultNameOrConnectionString;
        }

        /// <summary>
        /// Behaves like the synchronous overload: no tenant cache, no decryption, and an unknown
        /// tenant id gives the default connection string rather than an exception.
        /// </summary>
        public virtual async Task<string> GetNameOrConnectionStringAsync(DbPerTenantConnectionStringResolveArgs args)
        {
            if (args.TenantId.HasValue && args.MultiTenancySide != MultiTenancySides.Host)
            {
                var connectionString = await (Task<string>)FindConnectionStringAsyncMethodInfo
                    .MakeGenericMethod(_zeroConfig.TenantType)
                    .Invoke(this, new object[] { args.TenantId.Value });

                if (!connectionString.IsNullOrWhiteSpace())
                {
                    return connectionString;
                }
            }

            return _configuration.DefaultNameOrConnectionString;
        }

        private DbPerTenantConnectionStringResolveArgs ToDbPerTenantArgs(ConnectionStringResolveArgs args)
        {
            if (args is DbPerTenantConnectionStringResolveArgs dbPerTenantArgs)
            {
                return dbPerTenantArgs;
            }

            var unitOfWork = _currentUnitOfWorkProvider.Current;
            var tenantId = unitOfWork != null ? unitOfWork.GetTenantId() : _abpSession.TenantId;
            return new DbPerTenantConnectionStringResolveArgs(tenantId, args.MultiTenancySide);
        }

        // The tenant table is in the host database: it is read in a unit of work of its own, on the host side.

        private string FindConnectionString<TTenant>(int tenantId)
            where TTenant : AbpTenantBase
        {
            using (var tenantRepository = _iocResolver.ResolveAsDisposable<IRepository<TTenant>>())
            using (var uow = _unitOfWorkManager.Begin(TransactionScopeOption.Suppress))
            using (_unitOfWorkManager.Current.SetTenantId(null))
            {
                var connectionString = tenantRepository.Object.GetAll()
                    .Where(t => t.Id == tenantId)
                    .Select(t => t.ConnectionString)
                    .FirstOrDefault();

                uow.Complete();
                return connectionString;
            }
        }

        private async Task<string> FindConnectionStringAsync<TTenant>(int tenantId)
            where TTenant : AbpTenantBase
        {
            using (var tenantRepository = _iocResolver.ResolveAsDisposable<IRepository<TTenant>>())
            using (var uow = _unitOfWorkManager.Begin(TransactionScopeOption.Suppress))
            using (_unitOfWorkManager.Current.SetTenantId(null))
            {
                var connectionString = await tenantRepository.Object.GetAll()
                    .Where(t => t.Id == tenantId)
                    .Select(t => t.ConnectionString)
                    .FirstOrDefaultAsync();

                await uow.CompleteAsync();
                return connectionString;
            }
        }
    }
}
