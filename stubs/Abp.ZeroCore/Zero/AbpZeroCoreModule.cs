// Stand-in for Abp.ZeroCore's AbpZeroCoreModule (package Abp.ZeroCore, not served here).
using Abp.Application.Features;
using Abp.Configuration;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.EntityFrameworkCore;
using Abp.Modules;
using Abp.MultiTenancy;
using Abp.Reflection;
using Abp.Zero.Configuration;

namespace Abp.Zero
{
    /// <summary>
    /// Stores settings (Setting rows) and tenant feature values (TenantFeatureSetting rows) in the database, and
    /// gives IDbPerTenantConnectionStringResolver.
    /// </summary>
    [DependsOn(typeof(AbpEntityFrameworkCoreModule))]
    public class AbpZeroCoreModule : AbpModule
    {
        private readonly ITypeFinder _typeFinder;

        public AbpZeroCoreModule(ITypeFinder typeFinder)
        {
            _typeFinder = typeFinder;
        }

        public override void PreInitialize()
        {
            IocManager.Register<AbpZeroConfig>();

            Configuration.ReplaceService<ISettingStore, SettingStore>(DependencyLifeStyle.Transient);
            Configuration.ReplaceService<IFeatureValueStore, AbpFeatureValueStore>(DependencyLifeStyle.Transient);
        }

        public override void Initialize()
        {
            IocManager.Register<IDbPerTenantConnectionStringResolver, DbPerTenantConnectionStringResolver>(DependencyLifeStyle.Transient);
        }

        public override void PostInitialize()
        {
            var zeroConfig = IocManager.Resolve<AbpZeroConfig>();
            if (zeroConfig.TenantType == null)
            {
                var tenantTypes = _typeFinder.Find(type =>
                    type.IsClass && !type.IsAbstract && typeof(AbpTenantBase).IsAssignableFrom(type));

                zeroConfig.TenantType = tenantTypes.Length == 1
                    ? tenantTypes[0]
                    : throw new AbpException("Found " + tenantTypes.Length + " tenant entity types; set AbpZeroConfig.TenantType in PreInitialize.");
            }
        }
    }
}
