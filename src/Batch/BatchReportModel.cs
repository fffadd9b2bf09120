namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// Data for the configuration and last-run summary PDF; the counts are computed elsewhere.
    /// </summary>
    internal class BatchReportModel
    {
        public BatchControlConfigDto Control { get; set; }
        public BatchControlRecordDto LastExecution { get; set; }
        public string SegmentDisplayName { get; set; }
        public string CreatorUserName { get; set; }
        public string LastRunUserName { get; set; }
        public int EvaluatedNegatives { get; set; }
        public int EvaluatedPositives { get; set; }
        public int NotEvaluated { get; set; }
        public int Posibles { get; set; }
        public int PositivesSystemResult { get; set; }
    }
}
