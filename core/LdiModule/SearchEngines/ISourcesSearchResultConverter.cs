namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// Marks a JSON converter that reads the reply of a sources search.
    /// </summary>
    public interface ISourcesSearchResultConverter
    {
    }
}
