using System;
using System.IO;
using System.Text.RegularExpressions;
using Abp.Domain.Repositories;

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
            throw new NotImplementedException("Batch controls");
        }
    }
}
