using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.EntityFrameworkCore
{
    /// <summary>
    /// Creates a <see cref="ComplianceDbContext"/> owned by the caller (not by a unit of work), on the
    /// database of the current tenant, or of the given side.
    /// </summary>
    public class ComplianceDbContextFactory : ITransientDependency
    {
        private readonly IIocResolver iocResolver;
        private readonly IConnectionStringResolver connectionStringResolver;

        public ComplianceDbContextFactory(IIocResolver iocResolver, IConnectionStringResolver connectionStringResolver)
        {
            this.iocResolver = iocResolver;
            this.connectionStringResolver = connectionStringResolver;
        }

        public async Task<ComplianceDbContext> CreateAsync(MultiTenancySides? multiTenancySide = null)
        {
            var args = new ConnectionStringResolveArgs(multiTenancySide);
            args["DbContextType"] = typeof(ComplianceDbContext);
            var connectionString = await connectionStringResolver.GetNameOrConnectionStringAsync(args);

            var context = new ComplianceDbContext(iocResolver.Resolve<DbContextOptions<ComplianceDbContext>>())
            {
                AbpSession = iocResolver.Resolve<IAbpSession>(),
                CurrentUnitOfWorkProvider = iocResolver.Resolve<ICurrentUnitOfWorkProvider>()
            };

            // Same rule as the unit of work: a full connection string other than the configured one
            // (a tenant's own database) replaces it before the connection is opened.
            if (connectionString != null && connectionString.Contains('=') && connectionString != context.Database.GetConnectionString())
                context.Database.SetConnectionString(connectionString);

            return context;
        }

        public ComplianceDbContext Create(MultiTenancySides? multiTenancySide = null)
        {
            return CreateAsync(multiTenancySide).GetAwaiter().GetResult();
        }
    }
}
