namespace Peltafen.Compliance.LdiModule.Usage
{
    /// <summary>
    /// Number of queries and of service errors within a period.
    /// </summary>
    public class LdiServiceUsageSummary
    {
        public int? QueryCounts { get; set; }

        public int ServiceErrors { get; set; }
    }
}
