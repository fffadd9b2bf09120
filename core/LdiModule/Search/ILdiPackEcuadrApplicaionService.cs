/*
 * An application service interface that declares no members of its own.
 */
using Abp.Application.Services;

namespace Peltafen.Compliance.LdiModule.Search
{
    public interface ILdiPackEcuadrApplicaionService : IApplicationService
    {
    }
}
