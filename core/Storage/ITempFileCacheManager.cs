namespace Peltafen.Compliance.Storage
{
    /// <summary>
    /// Keeps generated files for a short time under a token, until the client downloads them.
    /// </summary>
    public interface ITempFileCacheManager
    {
        void SetFile(string token, byte[] content);
    }
}
