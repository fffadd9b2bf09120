/*
 * Paged, sorted list request filtered by text and by a set of control kinds.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class BatchControlConfigListInput : PagedAndSortedResultRequestDto
    {
        public string Filter { get; set; }
        public int[] Kinds { get; set; }
    }
}
