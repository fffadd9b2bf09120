// Stand-in for Abp.EntityFrameworkCore's AbpEntityFrameworkCoreModule (package Abp.EntityFrameworkCore, not served here).
using System;
using System.Linq;
using System.Reflection;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.EntityFrameworkCore.Repositories;
using Abp.EntityFrameworkCore.Uow;
using Abp.Modules;
using Abp.Reflection;
using Castle.MicroKernel.Registration;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore
{
    /// <summary>
    /// Makes the EF Core unit of work the IUnitOfWork, and registers every public AbpDbContext found in the
    /// modules' assemblies together with IRepository&lt;TEntity&gt; / IRepository&lt;TEntity, TPrimaryKey&gt; for each of
    /// its DbSet&lt;TEntity&gt; properties (unless a repository for the entity is already registered).
    /// The DbContext is created by the container: the host registers its DbContextOptions&lt;TDbContext&gt;.
    /// </summary>
    [DependsOn(typeof(AbpKernelModule))]
    public class AbpEntityFrameworkCoreModule : AbpModule
    {
        private readonly ITypeFinder _typeFinder;

        public AbpEntityFrameworkCoreModule(ITypeFinder typeFinder)
        {
            _typeFinder = typeFinder;
        }

        public override void PreInitialize()
        {
            // Registered before the kernel's NullUnitOfWork fallback, so this one wins.
            IocManager.Register<IUnitOfWork, EfCoreUnitOfWork>(DependencyLifeStyle.Transient);

            IocManager.IocContainer.Register(
                Component.For(typeof(IDbContextProvider<>))
                    .ImplementedBy(typeof(UnitOfWorkDbContextProvider<>))
                    .LifestyleTransient());
        }

        public override void Initialize()
        {
            var dbContextTypes = _typeFinder.Find(type =>
                type.IsPublic && type.IsClass && !type.IsAbstract && typeof(AbpDbContext).IsAssignableFrom(type));

            foreach (var dbContextType in dbContextTypes)
            {
                if (!IocManager.IsRegistered(dbContextType))
                {
                    IocManager.Register(dbContextType, DependencyLifeStyle.Transient);
                }

                RegisterRepositories(dbContextType);
            }
        }

        private void RegisterRepositories(Type dbContextType)
        {
            var entityTypes = dbContextType
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
                .Select(p => p.PropertyType.GenericTypeArguments[0])
                .Where(EntityHelper.IsEntity)
                .Distinct();

            foreach (var entityType in entityTypes)
            {
                var primaryKeyType = EntityHelper.GetPrimaryKeyType(entityType);
                var repositoryType = typeof(IRepository<,>).MakeGenericType(entityType, primaryKeyType);
                if (IocManager.IsRegistered(repositoryType))
                {
                    continue;
                }

                // This stub always backs repositories with EfCoreRepositoryBase. The public ABP
                // module instead uses the repository classes named by an AutoRepositoryTypes
                // attribute on the DbContext, when the DbContext has one.
                if (primaryKeyType == typeof(int))
                {
                    IocManager.IocContainer.Register(
                        Component.For(typeof(IRepository<>).MakeGenericType(entityType), repositoryType)
                            .ImplementedBy(typeof(EfCoreRepositoryBase<,>).MakeGenericType(dbContextType, entityType))
                            .Named(Guid.NewGuid().ToString("N"))
                            .LifestyleTransient());
                }
                else
                {
                    IocManager.IocContainer.Register(
                        Component.For(repositoryType)
                            .ImplementedBy(typeof(EfCoreRepositoryBase<,,>).MakeGenericType(dbContextType, entityType, primaryKeyType))
                            .Named(Guid.NewGuid().ToString("N"))
                            .LifestyleTransient());
                }
            }
        }
    }
}
