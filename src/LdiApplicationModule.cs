using System.Linq;
using Abp.AutoMapper;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Abp.Zero;
using Abp.Zero.Configuration;
using Castle.MicroKernel.Registration;
using Peltafen.Compliance.Authorization;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.RiskMatrix;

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
            // The rest of the application finds these by their interfaces (sync, tenant set-up, risk matrix).
            var contracts = new[] { typeof(IHostDataSyncronizationService), typeof(ITenantInitializer), typeof(IRiskMatrixConceptFunction) };
            IocManager.IocContainer.Register(Classes.FromAssembly(thisAssembly).Where(t => contracts.Any(c => c.IsAssignableFrom(t)))
                .WithService.Select((t, _) => contracts.Where(c => c.IsAssignableFrom(t)))
                .Configure(c => c.Named("Contract." + c.Implementation.FullName)).LifestyleTransient());
        }

        public override void PostInitialize()
        {
        }
    }
}
