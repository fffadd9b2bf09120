/*
 * Maps a configuration and one run record to DTOs and counts the run's PersonsControl entries by
 * evaluation outcome. It also fills the file and heading values; the report and export flags are
 * set afterwards through SetReport and SetExport.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Abp.AutoMapper;
using Peltafen.Compliance.Data.Segments;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// Data for the configuration and last-run summary PDF; the counts are taken from the run's people.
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
            Control = config.MapTo<BatchControlConfigDto>();
            LastExecution = record.MapTo<BatchControlRecordDto>();
            // Uses the Criteria of the segment whose Id matches SegmentId; it is null when no
            // segment matches.
            SegmentDisplayName = fields.FirstOrDefault(f => f.Id == config.SegmentId)?.Criteria;
            var people = record.PersonsControl;
            // A person with no EvaluationResult counts as neither positive nor negative.
            EvaluatedPositives = people.Count(p => p.EvaluationResult?.ApprovalResult is EvaluationResultType.Match or EvaluationResultType.Yes);
            EvaluatedNegatives = people.Count(p => p.EvaluationResult?.ApprovalResult is EvaluationResultType.NoMatch or EvaluationResultType.No);
            // Posibles counts everyone with an alert, and NotEvaluated only those among them
            // without an EvaluationResultId. So 10 alerts with 3 evaluated give NotEvaluated 7 and
            // Posibles 10.
            NotEvaluated = people.Count(p => p.HasAlert && p.EvaluationResultId == null);
            Posibles = people.Count(p => p.HasAlert);
            PositivesSystemResult = people.Count(p => p.EvaluationResult?.SystemResult == MatchResult.Matched);

            // A fixed literal; nothing here substitutes the other values into it.
            FileName = "CONFIG_ZZZZZ_yyyyMMdd.pdf";
            Start = record.CreationTime;
            // Months 1–6 give semester 1 and months 7–12 give semester 2, so July gives 2.
            SemesterNumber = Start.Month <= 6 ? 1 : 2;
            // The month name is written in Spanish.
            StartAsText = Start.ToString("MMMM", CultureInfo.GetCultureInfo("es"));
            Name = config.Name;
            Customer = config.TenantId.ToString();
            // Pads to at least five digits: 42 gives 00042, while 123456 stays as it is.
            FileId = record.Id.ToString().PadLeft(5, '0');
            ExportFormat = "pdf";
            MimeType = "application/pdf";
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
        /// <summary>
        /// These are set only through SetReport and SetExport and stay false or 0 until then.
        /// </summary>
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
