/*
 * Paging and sorting for the host source list, with no filters of its own.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Dto
{
    public class HostSourceListInput : PagedAndSortedResultRequestDto
    {
    }
}
