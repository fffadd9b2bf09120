using System;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// One audit entry of a batch control run: the localization key and the localized text.
    /// </summary>
    public class BatchControlRecordLog : Entity<long>
    {
        public long BatchControlRecordId { get; set; }
        [ForeignKey(nameof(BatchControlRecordId))]
        public virtual BatchControlRecord BatchControlRecord { get; set; }
        public DateTime CreationTime { get; set; }
        public string Key { get; set; }
        public string Message { get; set; }
    }
}
