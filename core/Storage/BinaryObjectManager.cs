/*
 * Transient binary object manager registered through ABP's dependency convention; it declares no
 * members itself.
 */
using Abp.Dependency;

namespace Peltafen.Compliance.Storage
{
    public class BinaryObjectManager : IBinaryObjectManager, ITransientDependency
    {
    }
}
