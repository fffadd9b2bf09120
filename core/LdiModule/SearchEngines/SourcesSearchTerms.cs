namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// What a search of the sources looks for.
    /// </summary>
    public class SourcesSearchTerms
    {
    }
}
