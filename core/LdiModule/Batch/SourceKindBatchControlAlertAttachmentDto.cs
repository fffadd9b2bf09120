/*
 * Lists an alert attachment by its long Id, with its file name and MIME type.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class SourceKindBatchControlAlertAttachmentDto : EntityDto<long>
    {
        public string FileName { get; set; }
        public string AttachmentMimeType { get; set; }
    }
}
