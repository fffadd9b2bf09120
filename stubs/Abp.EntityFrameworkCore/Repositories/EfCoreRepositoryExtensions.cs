// Stand-in for Abp.EntityFrameworkCore's EfCoreRepositoryExtensions (package Abp.EntityFrameworkCore, not served here).
using System;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Reflection;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore.Repositories
{
    public static class EfCoreRepositoryExtensions
    {
        public static DbContext GetDbContext<TEntity, TPrimaryKey>(this IRepository<TEntity, TPrimaryKey> repository)
            where TEntity : class, IEntity<TPrimaryKey>
        {
            return GetRepositoryWithDbContext(repository).GetDbContext();
        }

        public static Task<DbContext> GetDbContextAsync<TEntity, TPrimaryKey>(this IRepository<TEntity, TPrimaryKey> repository)
            where TEntity : class, IEntity<TPrimaryKey>
        {
            return GetRepositoryWithDbContext(repository).GetDbContextAsync();
        }

        private static IRepositoryWithDbContext GetRepositoryWithDbContext(object repository)
        {
            // The container hands out proxies; the repository itself sits behind them.
            if (ProxyHelper.UnProxy(repository) is IRepositoryWithDbContext repositoryWithDbContext)
            {
                return repositoryWithDbContext;
            }

            throw new ArgumentException("Given repository does not implement " + typeof(IRepositoryWithDbContext).FullName, nameof(repository));
        }
    }
}
