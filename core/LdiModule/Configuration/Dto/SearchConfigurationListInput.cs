/*
 * Paging and sorting for the search configuration list, with no filters of its own.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Configuration.Dto
{
    public class SearchConfigurationListInput : PagedAndSortedResultRequestDto
    {
    }
}
