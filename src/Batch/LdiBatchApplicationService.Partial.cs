using System;
using System.IO;
using System.Text.RegularExpressions;
using Abp.Domain.Repositories;
using Abp.Timing;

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
            throw new NotImplementedException("Batch controls");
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
