/*
 * Paged request for the run records of one control.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class BatchControlRecordListInput : PagedResultRequestDto
    {
        public long ControlId { get; set; }
    }
}
