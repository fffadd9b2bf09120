/*
 * ABP module of the core layer. Before initialization it switches AutoMapper to its static mapper.
 * During initialization it registers this assembly's classes in the IoC container by convention.
 */
using Abp.AutoMapper;
using Abp.EntityFrameworkCore;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Abp.Zero;

namespace Peltafen.Compliance.LdiModule
{
    [DependsOn(typeof(AbpZeroCoreModule), typeof(AbpEntityFrameworkCoreModule), typeof(AbpAutoMapperModule))]
    public class LdiCoreModule : AbpModule
    {
        public override void PreInitialize()
        {
            // The services map with the MapTo extension, which needs AutoMapper's static mapper.
            Configuration.Modules.AbpAutoMapper().UseStaticMapper = true;
        }

        public override void Initialize()
        {
            // Registers every class of this assembly that fits ABP's conventions, such as its
            // marker interfaces, so services here need no manual registration.
            IocManager.RegisterAssemblyByConvention(typeof(LdiCoreModule).GetAssembly());
        }
    }
}
