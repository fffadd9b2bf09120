// Stand-in for Abp.Zero.Common's AbpTenantManager<TTenant, TUser> (package Abp.ZeroCore, not served here).
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization.Users;
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.Domain.Uow;

namespace Abp.MultiTenancy
{
    /// <summary>
    /// Tenants and their feature values. The repositories are property-injected.
    /// </summary>
    public abstract class AbpTenantManager<TTenant, TUser> : DomainService
        where TTenant : AbpTenant<TUser>
        where TUser : AbpUserBase
    {
        public IRepository<TTenant> TenantRepository { get; set; }

        public IRepository<TenantFeatureSetting, long> TenantFeatureRepository { get; set; }

        public virtual IQueryable<TTenant> Tenants => TenantRepository.GetAll();

        public virtual async Task<string> GetFeatureValueOrNullAsync(int tenantId, string featureName)
        {
            using (var uow = UnitOfWorkManager.Begin())
            using (UnitOfWorkManager.Current.SetTenantId(tenantId))
            {
                var featureSetting = await TenantFeatureRepository.FirstOrDefaultAsync(f => f.Name == featureName);
                await uow.CompleteAsync();
                return featureSetting?.Value;
            }
        }

        /// <summary>
        /// Always stores the given value as a row, inserting one when none exists. Abp.ZeroCore's
        /// manager instead deletes the tenant's row when the value equals the feature's default (or
        /// the edition's value), and stores nothing for an unknown feature; this stub does neither.
        /// </summary>
        public virtual async Task SetFeatureValueAsync(int tenantId, string featureName, string value)
        {
            using (var uow = UnitOfWorkManager.Begin())
            using (UnitOfWorkManager.Current.SetTenantId(tenantId))
            {
                var featureSetting = await TenantFeatureRepository.FirstOrDefaultAsync(f => f.Name == featureName);
                if (featureSetting == null)
                {
                    await TenantFeatureRepository.InsertAsync(new TenantFeatureSetting(tenantId, featureName, value));
                }
                else
                {
                    featureSetting.Value = value;
                }

                await uow.CompleteAsync();
            }
        }
    }
}
