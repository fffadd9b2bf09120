// Stand-in for Abp.ZeroCore's module configuration (namespace Abp.Zero.Configuration; package Abp.ZeroCore, not served here).
using System;

namespace Abp.Zero.Configuration
{
    /// <summary>
    /// Configuration of the Zero module. <see cref="TenantType"/> is the application's tenant entity (derived from
    /// AbpTenant&lt;TUser&gt;); when not set in PreInitialize it is found in the modules' assemblies.
    /// </summary>
    public class AbpZeroConfig
    {
        public Type TenantType { get; set; }
    }
}
