namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// The result of the search of one source of the search cluster.
    /// </summary>
    public class SourcesSearchHitResult : SourcesSearchResult
    {
    }
}
