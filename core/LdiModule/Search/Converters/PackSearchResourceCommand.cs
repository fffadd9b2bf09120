namespace Peltafen.Compliance.LdiModule.Search.Converters
{
    /// <summary>
    /// Command a pack search sends to the gateway.
    /// </summary>
    public enum PackSearchResourceCommand
    {
        AntecedentesPenalesPack
    }
}
