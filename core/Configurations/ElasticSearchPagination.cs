namespace Peltafen.Compliance.Configurations
{
    public static class ElasticSearchPagination
    {
        /// <summary>
        /// Largest number of buckets or documents asked of the search cluster in one request.
        /// </summary>
        public const int MAX_PAGE_SIZE = 1000;
    }
}
