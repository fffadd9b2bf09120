/*
 * Empty ABP module whose DependsOn makes ABP start LdiCoreModule before it.
 */
using Abp.Modules;

namespace Peltafen.Compliance.LdiModule
{
    [DependsOn(typeof(LdiCoreModule))]
    public class LdiApplicationSharedModule : AbpModule
    {
    }
}
