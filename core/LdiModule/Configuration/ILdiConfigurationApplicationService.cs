/*
 * Empty application service contract; deriving from IApplicationService lets ABP find its
 * implementations by convention.
 */
using Abp.Application.Services;

namespace Peltafen.Compliance.LdiModule.Configuration
{
    public interface ILdiConfigurationApplicationService : IApplicationService
    {
    }
}
