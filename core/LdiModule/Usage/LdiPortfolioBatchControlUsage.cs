/*
 * Plain counter record of a tenant's portfolio batch usage. It groups counts of portfolios,
 * transactions and clients.
 */
namespace Peltafen.Compliance.LdiModule.Usage
{
    /// <summary>
    /// Portfolio batch usage of a tenant, per batch type.
    /// </summary>
    public class LdiPortfolioBatchControlUsage
    {
        public int BulletinsCount { get; set; }
        public int? TenantId { get; set; }

        /// <summary>
        /// Portfolios per batch type. ReportGenerationPortfolios belongs to this group even though
        /// it lacks the Count suffix.
        /// </summary>
        public int NewSearchPortfoliosCount { get; set; }
        public int UpdatePortfoliosCount { get; set; }
        public int UpdateWithResultsPortfoliosCount { get; set; }
        public int ClientListPortfoliosCount { get; set; }
        public int GeneratedPublicListPortfoliosCount { get; set; }
        public int DailyReportPortfoliosCount { get; set; }
        public int ReportGenerationPortfolios { get; set; }

        /// <summary>
        /// Transactions per batch type. Daily-report and report-generation batches have no
        /// transaction or client counters.
        /// </summary>
        public int NewSearchPortfoliosTransactionsCount { get; set; }
        public int UpdatePortfoliosTransactionsCount { get; set; }
        public int UpdateWithResultsPortfoliosTransactionsCount { get; set; }
        public int ClientListPortfoliosTransactionsCount { get; set; }
        public int GeneratedPublicListPortfoliosTransactionsCount { get; set; }

        /// <summary>
        /// Transactions split by list category (restriction, sanction, politically exposed) rather
        /// than by batch type.
        /// </summary>
        public int RestrictionPortfoliosTransactionsCount { get; set; }
        public int SanctionPortfoliosTransactionsCount { get; set; }
        public int PoliticallyExposedPortfoliosTransactionsCount { get; set; }

        /// <summary>
        /// Clients per batch type, mirroring the transaction counters above.
        /// </summary>
        public int NewSearchPortfoliosClientsCount { get; set; }
        public int UpdatePortfoliosClientsCount { get; set; }
        public int UpdateWithResultsPortfoliosClientsCount { get; set; }
        public int ClientListPortfoliosClientsCount { get; set; }
        public int GeneratedPublicListPortfoliosClientsCount { get; set; }

        /// <summary>
        /// Clients split by the same three list categories.
        /// </summary>
        public int RestrictionPortfoliosClientsCount { get; set; }
        public int SanctionPortfoliosClientsCount { get; set; }
        public int PoliticallyExposedPortfoliosClientsCount { get; set; }
    }
}
