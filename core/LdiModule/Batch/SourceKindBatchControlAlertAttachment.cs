using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// A file attached to a batch control alert, kept in the database.
    /// </summary>
    public class SourceKindBatchControlAlertAttachment : Entity<long>
    {
        public string SourceKindBatchControlAlertId { get; set; }
        [ForeignKey(nameof(SourceKindBatchControlAlertId))]
        public virtual SourceKindBatchControlAlert SourceKindBatchControlAlert { get; set; }
        public byte[] Content { get; set; }
        public string FileName { get; set; }
        public string AttachmentMimeType { get; set; }
    }
}
