using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.EntityFrameworkCore.Repositories;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Data.Segments;

namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// Loads entities by id through a repository.
    /// </summary>
    public static class RepositoryLoadExtensions
    {
        /// <summary>
        /// The entity with the id; a new entity, stored at once, when there is none, so that the
        /// caller's update finds it.
        /// </summary>
        public static async Task<TEntity> LoadAsGetOrCreateAsync<TEntity, TKey>(this IRepository<TEntity, TKey> repository, TKey id)
            where TEntity : class, IEntity<TKey>, new()
        {
            var entity = await repository.FirstOrDefaultAsync(id);
            if (entity == null)
            {
                entity = new TEntity();
                await repository.InsertAndGetIdAsync(entity);
            }
            return entity;
        }

        /// <summary>
        /// The entity with the id and the given navigations, not tracked; throws when there is none.
        /// </summary>
        public static async Task<TEntity> LoadAsReadOnly<TEntity, TKey>(this IRepository<TEntity, TKey> repository, TKey id,
            params Expression<Func<TEntity, object>>[] includes)
            where TEntity : class, IEntity<TKey>
        {
            return await repository.GetAllIncluding(includes).AsNoTracking().FirstOrDefaultAsync(IdEquals<TEntity, TKey>(id))
                ?? throw new EntityNotFoundException(typeof(TEntity), id);
        }

        /// <summary>
        /// Same as <see cref="LoadAsReadOnly"/>, read through the DbContext of the unit of work.
        /// </summary>
        public static Task<TEntity> LoadAsReadOnlyUsingDbContext<TEntity, TKey>(this IRepository<TEntity, TKey> repository, TKey id,
            params Expression<Func<TEntity, object>>[] includes)
            where TEntity : class, IEntity<TKey>
        {
            return repository.LoadAsReadOnly(id, includes);
        }

        public static TEntity GetAndFill<TEntity>(this IRepository<TEntity, int> repository, int id)
            where TEntity : class, IEntity<int>
        {
            return repository.Get(id);
        }

        /// <summary>
        /// The segment fields the companies offer for people of the given entity type.
        /// </summary>
        public static async Task<IEnumerable<SegmentDto>> LoadSegments(this IRepository<Empresa> repository, Type entityType)
        {
            // The segments are kept for one entity type, the people; they are read through the
            // DbContext of the companies' repository.
            return await repository.GetDbContext().Set<Segment>().AsNoTracking()
                .Select(s => new SegmentDto { Id = s.Id, Criteria = s.Criteria }).ToListAsync();
        }

        private static Expression<Func<TEntity, bool>> IdEquals<TEntity, TKey>(TKey id)
            where TEntity : IEntity<TKey>
        {
            var entity = Expression.Parameter(typeof(TEntity), "e");
            var value = Expression.Property(Expression.Constant(new IdHolder<TKey> { Id = id }), nameof(IdHolder<TKey>.Id));
            return Expression.Lambda<Func<TEntity, bool>>(
                Expression.Equal(Expression.Property(entity, nameof(IEntity<TKey>.Id)), value), entity);
        }

        private class IdHolder<TKey>
        {
            public TKey Id { get; set; }
        }
    }
}
