/*
 * Marker application-service contract for per-tenant LDI settings, with no members of its own.
 */
using Abp.Application.Services;

namespace Peltafen.Compliance.LdiModule.Settings
{
    public interface ILdiTenantSettingsApplicationService : IApplicationService
    {
    }
}
