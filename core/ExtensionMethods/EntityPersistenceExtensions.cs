using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.ExtensionMethods
{
    /// <summary>
    /// Fluent persistence of entities through a DbContext, and their audit entries.
    /// </summary>
    public static class EntityPersistenceExtensions
    {
        /// <summary>
        /// Appends an audit entry with the localized text of the key.
        /// </summary>
        public static TEntity AddAuditLog<TEntity>(this TEntity entity, AbpLocalizer localizer, string key, params object[] args)
            where TEntity : IAuditLogged
        {
            entity.AddAuditEntry(key, localizer.Localize(key, args));
            return entity;
        }

        /// <summary>
        /// Adds the entity when the context does not track it yet, then saves the changes.
        /// </summary>
        public static async Task<TEntity> CreateAsync<TEntity>(this TEntity entity, DbContext context)
            where TEntity : class
        {
            if (context.Entry(entity).State == EntityState.Detached)
                await context.AddAsync(entity);
            await context.SaveChangesAsync();
            return entity;
        }

        public static async Task<TEntity> SaveAsync<TEntity>(this TEntity entity, DbContext context)
            where TEntity : class
        {
            await context.SaveChangesAsync();
            return entity;
        }

        public static async Task UpdateAndSaveAsync<TEntity>(this TEntity entity, DbContext context)
            where TEntity : class
        {
            if (context.Entry(entity).State == EntityState.Detached)
                context.Update(entity);
            await context.SaveChangesAsync();
        }

        public static Task<int> BulkSaveChangesAsync(this DbContext context)
        {
            return context.SaveChangesAsync();
        }
    }
}
