namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// The result of a search of the sources, set fluently to its outcome.
    /// </summary>
    public interface ISourcesSearchResult
    {
        /// <summary>
        /// Marks the result as finding nothing for the subject in the named source.
        /// </summary>
        ISourcesSearchResult NotFoundSubject(object subject, string sourceName);

        /// <summary>
        /// Marks the result as a successful search.
        /// </summary>
        ISourcesSearchResult Success();

        /// <summary>
        /// The result as its own type.
        /// </summary>
        TResult Result<TResult>() where TResult : ISourcesSearchResult;
    }
}
