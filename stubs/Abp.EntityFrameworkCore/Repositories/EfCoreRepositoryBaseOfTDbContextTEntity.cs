// Stand-in for Abp.EntityFrameworkCore's EfCoreRepositoryBase<TDbContext, TEntity> (package Abp.EntityFrameworkCore, not served here).
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore.Repositories
{
    /// <summary>
    /// Repository for entities with an int key.
    /// </summary>
    public class EfCoreRepositoryBase<TDbContext, TEntity> : EfCoreRepositoryBase<TDbContext, TEntity, int>, IRepository<TEntity>
        where TEntity : class, IEntity<int>
        where TDbContext : DbContext
    {
        public EfCoreRepositoryBase(IDbContextProvider<TDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        protected EfCoreRepositoryBase()
        {
        }
    }
}
