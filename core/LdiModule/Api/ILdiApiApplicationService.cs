/*
 * Marker interface for an ABP application service; it declares no members.
 */
using Abp.Application.Services;

namespace Peltafen.Compliance.LdiModule.Api
{
    public interface ILdiApiApplicationService : IApplicationService
    {
    }
}
