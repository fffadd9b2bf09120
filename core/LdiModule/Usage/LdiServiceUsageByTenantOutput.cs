/*
 * Usage answer: a page of per-tenant batch usage plus query and service error counts.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Usage
{
    public class LdiServiceUsageByTenantOutput
    {
        public PagedResultDto<LdiPortfolioBatchControlUsage> PortfolioBatchUsage { get; set; }

        public int QueryCounts { get; set; }

        public int ServiceErrors { get; set; }
    }
}
