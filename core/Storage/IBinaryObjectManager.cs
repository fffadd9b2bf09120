namespace Peltafen.Compliance.Storage
{
    /// <summary>
    /// Keeps files in the database.
    /// </summary>
    public interface IBinaryObjectManager
    {
    }
}
