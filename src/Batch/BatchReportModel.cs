using System;
using System.Collections.Generic;
using Peltafen.Compliance.Data.Segments;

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

        // The run report file: its name template and the values that fill it.
        public BatchReportModel(BatchControlConfig config, BatchControlRecord record, IEnumerable<SegmentDto> fields)
        {
            throw new NotImplementedException("Batch controls");
        }

        public string FileName { get; set; }
        public DateTime Start { get; set; }
        public int SemesterNumber { get; set; }
        public string StartAsText { get; set; }
        public string Name { get; set; }
        public string Customer { get; set; }
        public string FileId { get; set; }
        public string ExportFormat { get; set; }
        public string MimeType { get; set; }
        public bool WithReport { get; private set; }
        public int AlertsCount { get; private set; }
        public bool WithExport { get; private set; }

        public void SetReport(bool withReport, int alertsCount)
        {
            WithReport = withReport;
            AlertsCount = alertsCount;
        }

        public void SetExport(bool withExport)
        {
            WithExport = withExport;
        }
    }
}
