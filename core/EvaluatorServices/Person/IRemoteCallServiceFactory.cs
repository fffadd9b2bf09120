/*
 * Builds a typed remote call service from an untyped options object.
 */
namespace Peltafen.Compliance.EvaluatorServices.Person
{
    public interface IRemoteCallServiceFactory
    {
        IRemoteCallService<T> BuildService<T>(object options);
    }
}
