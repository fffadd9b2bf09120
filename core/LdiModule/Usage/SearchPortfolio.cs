using System;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Peltafen.Compliance.LdiModule.Usage
{
    /// <summary>
    /// One portfolio searched by a batch run of a tenant (table SearchPortfolios), counted in the
    /// host's usage report.
    /// </summary>
    public class SearchPortfolio : Entity<long>, IMustHaveTenant, IHasCreationTime
    {
        public int TenantId { get; set; }

        public DateTime CreationTime { get; set; }

        /// <summary>
        /// 2 new search, 3 update, 4 update with results, 5 client list, 6 generated public list,
        /// 7 daily report, 8 report generation.
        /// </summary>
        public int BatchType { get; set; }

        public OfacPortfolioType OfacDownload { get; set; }

        public AbiPortfolioType Abi { get; set; }

        public TplPortfolioType Tpl { get; set; }

        public int ClientsCount { get; set; }

        public int BulletinsCount { get; set; }

        public int RestrictedClientsCount { get; set; }

        public int SanctionedClientsCount { get; set; }

        public int PepClientsCount { get; set; }
    }
}
