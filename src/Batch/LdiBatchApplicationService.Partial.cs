using System;
using System.IO;
using System.Text.RegularExpressions;
using Abp.Domain.Repositories;
using Abp.Timing;
using Hangfire;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public partial class LdiBatchApplicationService
    {
        /// <summary>
        /// Characters that may not appear in a file name.
        /// </summary>
        private static readonly Regex IllegalCharactersRegex =
            new Regex($"[{Regex.Escape(new string(Path.GetInvalidFileNameChars()))}]", RegexOptions.Compiled);

        private readonly string plainTextLogger = "CLASS: " + nameof(LdiBatchApplicationService);

        public IRepository<PersonControlRecord, long> personControlRecordRepository { get; set; }

        public IRepository<BatchControlRecordLog, long> batchControlRecordLogRepository { get; set; }

        /// <summary>
        /// Whether the configuration has everything a run needs.
        /// </summary>
        private bool IsBatchControlConfigComplete(BatchControlConfigEditInput input)
        {
            // A run needs a name, the segment whose people it evaluates and a window it is valid in.
            return !string.IsNullOrWhiteSpace(input.Name) && input.SegmentId > 0
                && (input.AvailableUntil == null || input.AvailableUntil >= input.AvailableFrom);
        }

        /// <summary>
        /// Registers the recurring run of the configuration with the cron of its schedule, or
        /// removes it when the schedule has no cron.
        /// </summary>
        private static void ScheduleRecurringJob(int tenantId, long userId, long batchControlConfigId, string cron)
        {
            var recurringJobId = $"Ldi-BatchControl-{batchControlConfigId}";
            if (string.IsNullOrWhiteSpace(cron))
                RecurringJob.RemoveIfExists(recurringJobId);
            else
                RecurringJob.AddOrUpdate<BatchEvaluationJobLauncher>(recurringJobId,
                    launcher => launcher.LaunchBatchControlProcessIfNotRunning(tenantId, userId, batchControlConfigId), cron);
        }

        /// <summary>
        /// Records the file of client alerts of a run under the tenant.
        /// </summary>
        private void InsertClientAlertsFile(int tenantId, BatchControlRecord batchControlRecord, string fileName)
        {
            // Kept in the run's audit trail: the export job that writes the file.
            batchControlRecordLogRepository.Insert(new BatchControlRecordLog
            {
                BatchControlRecordId = batchControlRecord.Id,
                CreationTime = Clock.Now,
                Key = "Ldi:Settings:Batch:ExportJonJob:Enqueued",
                Message = $"{tenantId}: {fileName}"
            });
        }
    }
}
