using Abp.Dependency;
using Abp.Runtime.Caching;

namespace Peltafen.Compliance.MultiTenancy
{
    /// <summary>
    /// The application's tenant cache (ABP Zero's "AbpZeroTenantCache").
    /// </summary>
    public class TenantCache
    {
        public const string CacheName = "AbpZeroTenantCache";

        public void Clear()
        {
            IocManager.Instance.Resolve<ICacheManager>().GetCache(CacheName).Clear();
        }
    }
}
