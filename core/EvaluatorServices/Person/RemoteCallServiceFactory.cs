using Abp.Dependency;

namespace Peltafen.Compliance.EvaluatorServices.Person
{
    /// <summary>
    /// Gives the remote services; the options are the service's address.
    /// </summary>
    public class RemoteCallServiceFactory : IRemoteCallServiceFactory, ITransientDependency
    {
        public IRemoteCallService<T> BuildService<T>(object options)
        {
            return new RemoteCallService<T>(options as string);
        }
    }
}
