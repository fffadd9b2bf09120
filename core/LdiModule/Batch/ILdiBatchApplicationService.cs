/*
 * Marker interface for an ABP application service; it declares no members.
 */
using Abp.Application.Services;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public interface ILdiBatchApplicationService : IApplicationService
    {
    }
}
