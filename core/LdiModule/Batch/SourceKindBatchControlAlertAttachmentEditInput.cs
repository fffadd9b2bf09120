/*
 * Input naming an existing alert attachment by id, with the file name to give it.
 */
namespace Peltafen.Compliance.LdiModule.Batch
{
    public class SourceKindBatchControlAlertAttachmentEditInput
    {
        public long AttachmentId { get; set; }
        public string FileName { get; set; }
    }
}
