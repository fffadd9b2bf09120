namespace Peltafen.Compliance.Data.Query
{
    public class SearchResult
    {
        public object[][] Rows { get; set; }

        /// <summary>
        /// The names of the rows' columns, in order.
        /// </summary>
        public string[] Columns { get; set; }
    }
}
