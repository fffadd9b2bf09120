using Abp.AutoMapper;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Abp.Zero;
using Abp.Zero.Configuration;
using Peltafen.Compliance.Authorization;

namespace Peltafen.Compliance.LdiModule
{
    [DependsOn(typeof(LdiApplicationSharedModule), typeof(LdiCoreModule))]
    public class LdiApplicationModule : AbpModule
    {
        public override void PreInitialize()
        {
            Configuration.Authorization.Providers.Add<LdiAuthorizationProvider>();
            Configuration.Features.Providers.Add<LdiFeaturesProvider>();
            Configuration.Settings.Providers.Add<LdiSettingsProvider>();
            Configuration.Modules.AbpAutoMapper().Configurators.Add(cfg => cfg.AddProfile<LdiMapProfile>());
        }

        public override void Initialize()
        {
            var thisAssembly = typeof(LdiApplicationModule).GetAssembly();

            IocManager.RegisterAssemblyByConvention(thisAssembly);
        }

        public override void PostInitialize()
        {
        }
    }
}
