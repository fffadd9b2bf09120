using System;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Peltafen.Compliance.Data.Export;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// A file exported from a batch control run, stored as a binary object, with the template that
    /// produced it.
    /// </summary>
    public class BatchControlRecordExport : Entity<long>
    {
        public long BatchControlRecordId { get; set; }
        public Guid BinaryObjectId { get; set; }
        public long ExportId { get; set; }
        [ForeignKey(nameof(ExportId))]
        public virtual ExportConfiguration Export { get; set; }
    }
}
