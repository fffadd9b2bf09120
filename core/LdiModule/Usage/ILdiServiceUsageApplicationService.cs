/*
 * Application-service contract for LDI service usage, with no members of its own.
 */
using Abp.Application.Services;

namespace Peltafen.Compliance.LdiModule.Usage
{
    public interface ILdiServiceUsageApplicationService : IApplicationService
    {
    }
}
