namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    public static class SearchService
    {
        /// <summary>
        /// Asks the searches to refresh their cache.
        /// </summary>
        public static bool PerformCacheRequested { get; set; }
    }
}
