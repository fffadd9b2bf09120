/*
 * ABP module for the LDI application layer, initialized after the shared and core LDI modules it
 * depends on. PreInitialize registers the module's authorization, feature and setting providers
 * and its AutoMapper profile. Initialize registers the assembly's services in the IoC container.
 */
using Abp.AutoMapper;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Abp.Zero;
using Abp.Zero.Configuration;
using Castle.MicroKernel.Registration;
using Peltafen.Compliance.Authorization;
using Peltafen.Compliance.MultiTenancy;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// DependsOn makes ABP initialize the listed modules before this one.
    /// </summary>
    [DependsOn(typeof(LdiApplicationSharedModule), typeof(LdiCoreModule))]
    public class LdiApplicationModule : AbpModule
    {
        /// <summary>
        /// The providers and the mapping profile are added here so that they are configured before
        /// ABP reads its configuration during initialization.
        /// </summary>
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
            // The host's data sync finds its services by their interface (the convention registers the tenant
            // initializer and the risk-matrix function by theirs, the names matching).
            IocManager.IocContainer.Register(Classes.FromAssembly(thisAssembly).BasedOn<IHostDataSyncronizationService>()
                .WithService.FromInterface().Configure(c => c.Named("HostDataSync." + c.Implementation.FullName)).LifestyleTransient());
        }

        public override void PostInitialize()
        {
        }
    }
}
