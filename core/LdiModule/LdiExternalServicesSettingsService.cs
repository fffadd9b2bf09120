using System;
using System.Threading.Tasks;
using Abp.Dependency;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// The endpoints of the outside search services, by service name (LdiServiceNames).
    /// </summary>
    public class LdiExternalServicesSettingsService : ITransientDependency
    {
        public Task<ExternalServiceEndpoint> GetExternalServiceSettings(string name)
        {
            throw new NotImplementedException("Outside search services");
        }
    }
}
