/*
 * Paged tenant-list request that adds an optional free-text filter.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.MultiTenancy.Dto
{
    public class TenantWithLastUsageListInput : PagedResultRequestDto
    {
        public string Filter { get; set; }
    }
}
