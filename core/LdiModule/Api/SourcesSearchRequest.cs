namespace Peltafen.Compliance.LdiModule.Api
{
    public class SourcesSearchRequest
    {
        public bool PerformCacheNow { get; set; }
    }
}
