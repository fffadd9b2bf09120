using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Peltafen.Compliance.ExtensionMethods;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// One run of a batch control, with its audit trail and its exports.
    /// </summary>
    public class BatchControlRecord : CreationAuditedEntity<long>, IMustHaveTenant, IAuditLogged
    {
        public int TenantId { get; set; }
        public long ControlConfigId { get; set; }
        [ForeignKey(nameof(ControlConfigId))]
        public virtual BatchControlConfig BatchControlConfig { get; set; }
        /// <summary>
        /// The configuration this run belongs to, under the name the exporter uses.
        /// </summary>
        [NotMapped]
        public BatchControlConfig Process => BatchControlConfig;
        public DateTime? Processed { get; set; }
        public BatchControlType Type { get; set; }
        public TimeSpan ExecutionTime { get; set; }
        public string StatusResultMessage { get; set; }
        /// <summary>
        /// The people of the segment read from the source.
        /// </summary>
        public int CandidatesCount { get; set; }
        /// <summary>
        /// The person rows stored by the run: one per person found in a source.
        /// </summary>
        public int EvaluatedCount { get; set; }
        public string BatchSearchConfigurationJson { get; set; }
        public virtual ICollection<BatchControlRecordExport> Exports { get; set; } = new List<BatchControlRecordExport>();
        public virtual ICollection<PersonControlRecord> PersonsControl { get; set; } = new List<PersonControlRecord>();

        public virtual ICollection<BatchControlRecordLog> AuditLogs { get; set; } = new List<BatchControlRecordLog>();

        public BatchControlRecord SetForeignKeys(long controlConfigId, int tenantId, long userId)
        {
            ControlConfigId = controlConfigId;
            TenantId = tenantId;
            CreatorUserId = userId;
            return this;
        }

        public BatchControlRecord SetTenantId(int tenantId)
        {
            TenantId = tenantId;
            return this;
        }

        public BatchControlRecord SetCreatorUserId(long userId)
        {
            CreatorUserId = userId;
            return this;
        }

        public void AddAuditEntry(string key, string message)
        {
            AuditLogs.Add(new BatchControlRecordLog { Key = key, Message = message, CreationTime = DateTime.Now });
        }
    }
}
