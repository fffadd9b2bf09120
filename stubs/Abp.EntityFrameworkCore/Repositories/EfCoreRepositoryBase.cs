// Stand-in for Abp.EntityFrameworkCore's EfCoreRepositoryBase<TDbContext, TEntity, TPrimaryKey> (package Abp.EntityFrameworkCore, not served here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore.Repositories
{
    /// <summary>
    /// Repository over the DbContext of the current unit of work.
    /// </summary>
    public class EfCoreRepositoryBase<TDbContext, TEntity, TPrimaryKey> :
        AbpRepositoryBase<TEntity, TPrimaryKey>,
        ISupportsExplicitLoading<TEntity, TPrimaryKey>,
        IRepositoryWithDbContext
        where TEntity : class, IEntity<TPrimaryKey>
        where TDbContext : DbContext
    {
        /// <summary>
        /// Set by the constructor, or by property injection when a derived repository uses the parameterless one.
        /// </summary>
        public IDbContextProvider<TDbContext> DbContextProvider { get; set; }

        public virtual TDbContext Context => GetDbContext();

        public virtual DbSet<TEntity> Table => Context.Set<TEntity>();

        public EfCoreRepositoryBase(IDbContextProvider<TDbContext> dbContextProvider)
        {
            DbContextProvider = dbContextProvider;
        }

        protected EfCoreRepositoryBase()
        {
        }

        public virtual TDbContext GetDbContext()
        {
            return DbContextProvider.GetDbContext(MultiTenancySide);
        }

        public virtual Task<TDbContext> GetDbContextAsync()
        {
            return DbContextProvider.GetDbContextAsync(MultiTenancySide);
        }

        DbContext IRepositoryWithDbContext.GetDbContext()
        {
            return GetDbContext();
        }

        async Task<DbContext> IRepositoryWithDbContext.GetDbContextAsync()
        {
            return await GetDbContextAsync();
        }

        public override IQueryable<TEntity> GetAll()
        {
            return GetAllIncluding();
        }

        public override IQueryable<TEntity> GetAllIncluding(params Expression<Func<TEntity, object>>[] propertySelectors)
        {
            return Including(Table, propertySelectors);
        }

        public override Task<IQueryable<TEntity>> GetAllAsync()
        {
            return GetAllIncludingAsync();
        }

        public override async Task<IQueryable<TEntity>> GetAllIncludingAsync(params Expression<Func<TEntity, object>>[] propertySelectors)
        {
            var context = await GetDbContextAsync();
            return Including(context.Set<TEntity>(), propertySelectors);
        }

        public override async Task<List<TEntity>> GetAllListAsync()
        {
            return await (await GetAllAsync()).ToListAsync(CancellationTokenProvider.Token);
        }

        public override async Task<List<TEntity>> GetAllListAsync(Expression<Func<TEntity, bool>> predicate)
        {
            return await (await GetAllAsync()).Where(predicate).ToListAsync(CancellationTokenProvider.Token);
        }

        public override async Task<TEntity> SingleAsync(Expression<Func<TEntity, bool>> predicate)
        {
            return await (await GetAllAsync()).SingleAsync(predicate, CancellationTokenProvider.Token);
        }

        public override async Task<TEntity> FirstOrDefaultAsync(TPrimaryKey id)
        {
            return await (await GetAllAsync()).FirstOrDefaultAsync(CreateEqualityExpressionForId(id), CancellationTokenProvider.Token);
        }

        public override async Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate)
        {
            return await (await GetAllAsync()).FirstOrDefaultAsync(predicate, CancellationTokenProvider.Token);
        }

        public override async Task<int> CountAsync()
        {
            return await (await GetAllAsync()).CountAsync(CancellationTokenProvider.Token);
        }

        public override async Task<int> CountAsync(Expression<Func<TEntity, bool>> predicate)
        {
            return await (await GetAllAsync()).CountAsync(predicate, CancellationTokenProvider.Token);
        }

        public override async Task<long> LongCountAsync()
        {
            return await (await GetAllAsync()).LongCountAsync(CancellationTokenProvider.Token);
        }

        public override async Task<long> LongCountAsync(Expression<Func<TEntity, bool>> predicate)
        {
            return await (await GetAllAsync()).LongCountAsync(predicate, CancellationTokenProvider.Token);
        }

        public override TEntity Insert(TEntity entity)
        {
            return Table.Add(entity).Entity;
        }

        public override async Task<TEntity> InsertAsync(TEntity entity)
        {
            var context = await GetDbContextAsync();
            return (await context.Set<TEntity>().AddAsync(entity, CancellationTokenProvider.Token)).Entity;
        }

        public override TPrimaryKey InsertAndGetId(TEntity entity)
        {
            entity = Insert(entity);

            // The key is made by the database: save to get it.
            if (entity.IsTransient())
            {
                Context.SaveChanges();
            }

            return entity.Id;
        }

        public override async Task<TPrimaryKey> InsertAndGetIdAsync(TEntity entity)
        {
            entity = await InsertAsync(entity);

            if (entity.IsTransient())
            {
                await (await GetDbContextAsync()).SaveChangesAsync(CancellationTokenProvider.Token);
            }

            return entity.Id;
        }

        public override TPrimaryKey InsertOrUpdateAndGetId(TEntity entity)
        {
            entity = InsertOrUpdate(entity);

            if (entity.IsTransient())
            {
                Context.SaveChanges();
            }

            return entity.Id;
        }

        public override async Task<TPrimaryKey> InsertOrUpdateAndGetIdAsync(TEntity entity)
        {
            entity = await InsertOrUpdateAsync(entity);

            if (entity.IsTransient())
            {
                await (await GetDbContextAsync()).SaveChangesAsync(CancellationTokenProvider.Token);
            }

            return entity.Id;
        }

        public override TEntity Update(TEntity entity)
        {
            var context = Context;
            AttachIfNot(context, entity);
            context.Entry(entity).State = EntityState.Modified;
            return entity;
        }

        public override async Task<TEntity> UpdateAsync(TEntity entity)
        {
            var context = await GetDbContextAsync();
            AttachIfNot(context, entity);
            context.Entry(entity).State = EntityState.Modified;
            return entity;
        }

        public override void Delete(TEntity entity)
        {
            var context = Context;
            AttachIfNot(context, entity);
            context.Set<TEntity>().Remove(entity);
        }

        public override async Task DeleteAsync(TEntity entity)
        {
            var context = await GetDbContextAsync();
            AttachIfNot(context, entity);
            context.Set<TEntity>().Remove(entity);
        }

        public override void Delete(TPrimaryKey id)
        {
            // The entity is loaded (or taken from the change tracker) so that a soft delete keeps its fields.
            var entity = GetTrackedEntity(Context, id) ?? FirstOrDefault(id);
            if (entity != null)
            {
                Delete(entity);
            }
        }

        public override async Task DeleteAsync(TPrimaryKey id)
        {
            var entity = GetTrackedEntity(await GetDbContextAsync(), id) ?? await FirstOrDefaultAsync(id);
            if (entity != null)
            {
                await DeleteAsync(entity);
            }
        }

        public virtual Task EnsureCollectionLoadedAsync<TProperty>(
            TEntity entity,
            Expression<Func<TEntity, IEnumerable<TProperty>>> collectionExpression,
            CancellationToken cancellationToken)
            where TProperty : class
        {
            var collection = Context.Entry(entity).Collection(collectionExpression);
            return collection.IsLoaded ? Task.CompletedTask : collection.LoadAsync(cancellationToken);
        }

        public virtual void EnsureCollectionLoaded<TProperty>(
            TEntity entity,
            Expression<Func<TEntity, IEnumerable<TProperty>>> collectionExpression,
            CancellationToken cancellationToken)
            where TProperty : class
        {
            var collection = Context.Entry(entity).Collection(collectionExpression);
            if (!collection.IsLoaded)
            {
                collection.Load();
            }
        }

        public virtual Task EnsurePropertyLoadedAsync<TProperty>(
            TEntity entity,
            Expression<Func<TEntity, TProperty>> propertyExpression,
            CancellationToken cancellationToken)
            where TProperty : class
        {
            var reference = Context.Entry(entity).Reference(propertyExpression);
            return reference.IsLoaded ? Task.CompletedTask : reference.LoadAsync(cancellationToken);
        }

        public virtual void EnsurePropertyLoaded<TProperty>(
            TEntity entity,
            Expression<Func<TEntity, TProperty>> propertyExpression,
            CancellationToken cancellationToken)
            where TProperty : class
        {
            var reference = Context.Entry(entity).Reference(propertyExpression);
            if (!reference.IsLoaded)
            {
                reference.Load();
            }
        }

        protected virtual void AttachIfNot(DbContext context, TEntity entity)
        {
            if (context.Entry(entity).State == EntityState.Detached)
            {
                context.Set<TEntity>().Attach(entity);
            }
        }

        private static TEntity GetTrackedEntity(DbContext context, TPrimaryKey id)
        {
            return context.Set<TEntity>().Local.FirstOrDefault(e => EqualityComparer<TPrimaryKey>.Default.Equals(e.Id, id));
        }

        private static IQueryable<TEntity> Including(IQueryable<TEntity> query, Expression<Func<TEntity, object>>[] propertySelectors)
        {
            if (propertySelectors != null)
            {
                foreach (var propertySelector in propertySelectors)
                {
                    query = query.Include(propertySelector);
                }
            }

            return query;
        }
    }
}
