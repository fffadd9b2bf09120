// Stand-in for Abp.EntityFrameworkCore's AbpDbContext (package Abp.EntityFrameworkCore, not served here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using Abp.Timing;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Query;

namespace Abp.EntityFrameworkCore
{
    /// <summary>
    /// DbContext with ABP's data filters (soft delete, may/must have tenant) read from the current unit of work,
    /// and the tenant, audit and soft-delete fields filled on save.
    /// </summary>
    public abstract class AbpDbContext : DbContext
    {
        // Key under which Abp's RepositoryExtensions.HardDelete(Async) keeps the entities to delete for real.
        private const string HardDeleteItemKey = "HardDelete";

        private static readonly MethodInfo ConfigureFiltersMethodInfo =
            typeof(AbpDbContext).GetMethod(nameof(ConfigureFilters), BindingFlags.Instance | BindingFlags.NonPublic);

        public IAbpSession AbpSession { get; set; }

        public ICurrentUnitOfWorkProvider CurrentUnitOfWorkProvider { get; set; }

        protected AbpDbContext(DbContextOptions options)
            : base(options)
        {
            AbpSession = NullAbpSession.Instance;
        }

        protected virtual int? CurrentTenantId
        {
            get
            {
                var unitOfWork = CurrentUnitOfWorkProvider?.Current;
                return unitOfWork != null ? unitOfWork.GetTenantId() : AbpSession.TenantId;
            }
        }

        protected virtual bool IsSoftDeleteFilterEnabled => IsFilterEnabled(AbpDataFilters.SoftDelete);

        protected virtual bool IsMayHaveTenantFilterEnabled => IsFilterEnabled(AbpDataFilters.MayHaveTenant);

        protected virtual bool IsMustHaveTenantFilterEnabled =>
            CurrentTenantId != null && IsFilterEnabled(AbpDataFilters.MustHaveTenant);

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // Query filters go on root entity types only; derived types share their root's filter.
            foreach (var entityType in modelBuilder.Model.GetEntityTypes().Where(t => t.BaseType == null && !t.IsOwned()).ToList())
            {
                ConfigureFiltersMethodInfo.MakeGenericMethod(entityType.ClrType).Invoke(this, new object[] { modelBuilder });
            }
        }

        /// <summary>
        /// Unlike ABP's AbpDbContext, this stub triggers no entity change events after saving and
        /// does not wrap a DbUpdateConcurrencyException in AbpDbConcurrencyException. Both save
        /// methods only fill the ABP fields and call EF Core's save.
        /// </summary>
        public override int SaveChanges(bool acceptAllChangesOnSuccess)
        {
            ApplyAbpConcepts();
            return base.SaveChanges(acceptAllChangesOnSuccess);
        }

        public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            ApplyAbpConcepts();
            return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        }

        protected void ConfigureFilters<TEntity>(ModelBuilder modelBuilder)
            where TEntity : class
        {
            var filters = new List<Expression<Func<TEntity, bool>>>();

            // The filter state is read from this context's members, which EF Core evaluates for every query.
            if (typeof(ISoftDelete).IsAssignableFrom(typeof(TEntity)))
            {
                filters.Add(e => !IsSoftDeleteFilterEnabled || !EF.Property<bool>(e, nameof(ISoftDelete.IsDeleted)));
            }

            if (typeof(IMayHaveTenant).IsAssignableFrom(typeof(TEntity)))
            {
                filters.Add(e => !IsMayHaveTenantFilterEnabled || EF.Property<int?>(e, nameof(IMayHaveTenant.TenantId)) == CurrentTenantId);
            }

            if (typeof(IMustHaveTenant).IsAssignableFrom(typeof(TEntity)))
            {
                filters.Add(e => !IsMustHaveTenantFilterEnabled || (int?)EF.Property<int>(e, nameof(IMustHaveTenant.TenantId)) == CurrentTenantId);
            }

            if (filters.Count == 0)
            {
                return;
            }

            var parameter = filters[0].Parameters[0];
            var body = filters[0].Body;
            foreach (var filter in filters.Skip(1))
            {
                body = Expression.AndAlso(body, ReplacingExpressionVisitor.Replace(filter.Parameters[0], parameter, filter.Body));
            }

            modelBuilder.Entity<TEntity>().HasQueryFilter(Expression.Lambda<Func<TEntity, bool>>(body, parameter));
        }

        protected virtual void ApplyAbpConcepts()
        {
            var userId = AbpSession.UserId;

            foreach (var entry in ChangeTracker.Entries().ToList())
            {
                switch (entry.State)
                {
                    case EntityState.Added:
                        // ABP's AbpDbContext also gives an added entity with an empty Guid key a
                        // newly generated Guid at this point; this stub leaves keys as they are.
                        SetTenantId(entry.Entity);
                        SetCreationAuditProperties(entry.Entity, userId);
                        break;
                    case EntityState.Modified:
                        SetModificationAuditProperties(entry.Entity, userId);
                        if (entry.Entity is ISoftDelete softDeleted && softDeleted.IsDeleted &&
                            entry.Property(nameof(ISoftDelete.IsDeleted)).IsModified)
                        {
                            SetDeletionAuditProperties(entry.Entity, userId);
                        }
                        break;
                    case EntityState.Deleted:
                        if (entry.Entity is ISoftDelete && !IsHardDeleted(entry))
                        {
                            // A delete of a soft-delete entity becomes an update of its deletion fields.
                            entry.State = EntityState.Modified;
                            ((ISoftDelete)entry.Entity).IsDeleted = true;
                            SetModificationAuditProperties(entry.Entity, userId);
                            SetDeletionAuditProperties(entry.Entity, userId);
                        }
                        break;
                }
            }
        }

        private void SetTenantId(object entity)
        {
            if (entity is IMustHaveTenant mustHaveTenant && mustHaveTenant.TenantId == 0)
            {
                mustHaveTenant.TenantId = CurrentTenantId
                    ?? throw new AbpException("Can not set TenantId to 0 for IMustHaveTenant entities: no tenant in the unit of work or session.");
            }

            if (entity is IMayHaveTenant mayHaveTenant && mayHaveTenant.TenantId == null)
            {
                mayHaveTenant.TenantId = CurrentTenantId;
            }
        }

        private static void SetCreationAuditProperties(object entity, long? userId)
        {
            if (entity is IHasCreationTime hasCreationTime && hasCreationTime.CreationTime == default)
            {
                hasCreationTime.CreationTime = Clock.Now;
            }

            if (entity is ICreationAudited creationAudited && creationAudited.CreatorUserId == null)
            {
                creationAudited.CreatorUserId = userId;
            }
        }

        private static void SetModificationAuditProperties(object entity, long? userId)
        {
            if (entity is IHasModificationTime hasModificationTime)
            {
                hasModificationTime.LastModificationTime = Clock.Now;
            }

            if (entity is IModificationAudited modificationAudited)
            {
                modificationAudited.LastModifierUserId = userId;
            }
        }

        private static void SetDeletionAuditProperties(object entity, long? userId)
        {
            if (entity is IHasDeletionTime hasDeletionTime && hasDeletionTime.DeletionTime == null)
            {
                hasDeletionTime.DeletionTime = Clock.Now;
            }

            if (entity is IDeletionAudited deletionAudited && deletionAudited.DeleterUserId == null)
            {
                deletionAudited.DeleterUserId = userId;
            }
        }

        private bool IsHardDeleted(EntityEntry entry)
        {
            var unitOfWork = CurrentUnitOfWorkProvider?.Current;
            if (unitOfWork == null ||
                !unitOfWork.Items.TryGetValue(HardDeleteItemKey, out var item) ||
                item is not HashSet<string> hardDeleteKeys)
            {
                return false;
            }

            var tenantId = entry.Entity is IMayHaveTenant mayHaveTenant ? mayHaveTenant.TenantId
                : entry.Entity is IMustHaveTenant mustHaveTenant ? mustHaveTenant.TenantId
                : unitOfWork.GetTenantId();

            return hardDeleteKeys.Contains(EntityHelper.GetHardDeleteKey(entry.Entity, tenantId));
        }

        private bool IsFilterEnabled(string filterName)
        {
            // Outside a unit of work there is no tenant to filter by; deleted rows stay hidden.
            var unitOfWork = CurrentUnitOfWorkProvider?.Current;
            // With no current unit of work, this stub keeps only the soft-delete filter on. In
            // ABP's AbpDbContext, every data filter, soft delete included, counts as disabled when
            // there is no current unit of work.
            return unitOfWork?.IsFilterEnabled(filterName) ?? filterName == AbpDataFilters.SoftDelete;
        }
    }
}
