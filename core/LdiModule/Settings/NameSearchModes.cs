namespace Peltafen.Compliance.LdiModule.Settings
{
    /// <summary>
    /// How name-search results are classified.
    /// </summary>
    public enum NameSearchModes
    {
        Hits = 1
    }
}
