namespace Peltafen.Compliance.Data.Query
{
    public class SearchResult
    {
        public object[][] Rows { get; set; }
    }
}
