// Stand-in for Abp.ZeroCore's AbpFeatureValueStore (package Abp.ZeroCore, not served here).
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.MultiTenancy;

namespace Abp.Application.Features
{
    /// <summary>
    /// IFeatureValueStore over the tenants' TenantFeatureSetting rows; a feature without a row has its default value.
    /// </summary>
    public class AbpFeatureValueStore : IFeatureValueStore
    {
        private readonly IRepository<TenantFeatureSetting, long> _tenantFeatureRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public AbpFeatureValueStore(IRepository<TenantFeatureSetting, long> tenantFeatureRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            _tenantFeatureRepository = tenantFeatureRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// This stub reads only the tenant's own TenantFeatureSetting row and caches nothing. ABP's
        /// AbpFeatureValueStore caches the values and falls back to the value set for the tenant's
        /// edition. So a feature set only on an edition gives null here.
        /// </summary>
        public virtual async Task<string> GetValueOrNullAsync(int tenantId, Feature feature)
        {
            using (var uow = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                var featureSetting = await _tenantFeatureRepository.FirstOrDefaultAsync(f => f.Name == feature.Name);
                await uow.CompleteAsync();
                return featureSetting?.Value;
            }
        }

        public virtual string GetValueOrNull(int tenantId, Feature feature)
        {
            using (var uow = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                var featureSetting = _tenantFeatureRepository.FirstOrDefault(f => f.Name == feature.Name);
                uow.Complete();
                return featureSetting?.Value;
            }
        }
    }
}
