namespace Peltafen.Compliance.LdiModule.Search.Converters
{
    /// <summary>
    /// Country whose sources a pack search asks.
    /// </summary>
    public enum PackSearchResourceSource
    {
        Ecuador
    }
}
