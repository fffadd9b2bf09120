namespace Peltafen.Compliance.Crypto
{
    /// <summary>
    /// Gives the encrypters of source credentials.
    /// </summary>
    public interface IEncrypterFactory
    {
    }
}
