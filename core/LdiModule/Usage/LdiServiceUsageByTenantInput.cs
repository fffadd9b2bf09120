/*
 * Query for tenant service usage: a date range, optional tenant and portfolio-type filters, free
 * text, sort, and paging by skip and maximum count.
 */
using System;

namespace Peltafen.Compliance.LdiModule.Usage
{
    public class LdiServiceUsageByTenantInput
    {
        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }

        /// <summary>
        /// Null for every tenant.
        /// </summary>
        public int? TenantId { get; set; }

        /// <summary>
        /// Each portfolio filter is nullable, so leaving it unset stays distinct from All, which is
        /// zero.
        /// </summary>
        public OfacPortfolioType? OfacDownload { get; set; }

        public AbiPortfolioType? Abi { get; set; }

        public TplPortfolioType? Tpl { get; set; }

        public string Filter { get; set; }

        public string Sort { get; set; }

        public int SkipCount { get; set; }

        public int MaxResultCount { get; set; }
    }
}
