/*
 * Search request by name and document number, with a PerformCacheNow flag.
 */
namespace Peltafen.Compliance.LdiModule.Api
{
    public class SourcesSearchRequest
    {
        public string Name { get; set; }

        public string DocumentNumber { get; set; }

        public bool PerformCacheNow { get; set; }
    }
}
