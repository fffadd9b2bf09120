/*
 * Returns a service of the asked type T; how it is built is left to the implementation.
 */
namespace Peltafen.Compliance.LdiModule.Interfaces
{
    public interface IElasticSearchFactory
    {
        T GetLdiService<T>();
    }
}
