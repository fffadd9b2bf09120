using Abp.Dependency;

namespace Peltafen.Compliance.Crypto
{
    /// <summary>
    /// Gives the encrypters of source credentials; the sources' endpoints carry none here.
    /// </summary>
    public class EncrypterFactory : IEncrypterFactory, ITransientDependency
    {
    }
}
