namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// What a search of the sources looks for.
    /// </summary>
    public class SourcesSearchTerms
    {
        public string Name { get; set; }

        public string DocumentNumber { get; set; }

        /// <summary>
        /// The sources searched (HostSource ids); all when null.
        /// </summary>
        public string[] SourceIds { get; set; }
    }
}
