using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;

namespace Peltafen.Compliance.Data.InfoServices
{
    public static class RepositoryDeleteExtensions
    {
        /// <summary>
        /// Sets the entity's deleted flag to the given value and saves it.
        /// </summary>
        public static Task PhicalDeleteAsync<TEntity>(this IRepository<TEntity> repository, TEntity entity, bool isDeleted)
            where TEntity : class, IEntity<int>, ISoftDelete
        {
            entity.IsDeleted = isDeleted;
            // An entity not yet saved takes the flag with its insert.
            return entity.IsTransient() ? Task.CompletedTask : repository.UpdateAsync(entity);
        }
    }
}
