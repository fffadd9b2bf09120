/*
 * Reports batch usage figures over a half-open time window [from, to). GetServiceUsageAsync runs
 * one raw T-SQL statement that sums SearchPortfolios rows per tenant and returns them as JSON,
 * which a mapping delegate copies onto a single LdiPortfolioBatchControlUsage.
 * GetPagedPortfolioBatchControlUsageAndCount builds the same per-tenant sums in LINQ, adds
 * optional portfolio-type and tenant-name filters, and pages the grouped rows. GetServiceUsage
 * counts ServiceUsage rows, the repository's own entity, over the same kind of window. None of the
 * three methods writes data.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Abp.Application.Services.Dto;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore.Repositories;
using Peltafen.Compliance.LdiModule.Search.Converters;
using Peltafen.Compliance.LdiModule.Usage;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// BCR - Batch Control Record
    /// </summary>
    public class BatchControlRecordRepository : ComplianceRepositoryBase<ServiceUsage, long>
    {
        /// <summary>
        /// Usage per batch type for one tenant within the half-open range [from, to). A null tenant id
        /// covers every tenant.
        /// </summary>
        public async Task<LdiPortfolioBatchControlUsage> GetServiceUsageAsync(int? tenantId, DateTime from, DateTime to)
        {
            // The placeholders {0}, {1} and {2} take tenantId, from and to in the order they are
            // passed below; when {0} is null the first condition holds for every row. Each row
            // adds its ClientsCount to the column of its BatchType, and a transactions column adds
            // ClientsCount times BulletinsCount: a type 3 row with 40 clients and 5 bulletins adds
            // 40 to UpdatePortfoliosCount and 200 to UpdatePortfoliosTransactionsCount.
            // Restriction, sanction and PEP figures come from type 4 rows only. The leading
            // BulletinsCount counts the whole Bulletins table, filtered by neither tenant nor
            // date.
            const string sql = @"
SELECT
    (SELECT COUNT(*) FROM [dbo].[Bulletins]) AS [BulletinsCount],
    S.[TenantId],
    
    SUM(IIF(S.[BatchType] = 2, S.[ClientsCount], 0)) AS [NewSearchPortfoliosCount],
    SUM(IIF(S.[BatchType] = 3, S.[ClientsCount], 0)) AS [UpdatePortfoliosCount],
    SUM(IIF(S.[BatchType] = 4, S.[ClientsCount], 0)) AS [UpdateWithResultsPortfoliosCount],
    SUM(IIF(S.[BatchType] = 5, S.[ClientsCount], 0)) AS [ClientListPortfoliosCount],
    SUM(IIF(S.[BatchType] = 6, S.[ClientsCount], 0)) AS [GeneratedPublicListPortfoliosCount],
    SUM(IIF(S.[BatchType] = 7, S.[ClientsCount], 0)) AS [DailyReportPortfoliosCount],
    SUM(IIF(S.[BatchType] = 8, S.[ClientsCount], 0)) AS [ReportGenerationPortfolios],
    
    SUM(IIF(S.[BatchType] = 2, S.[ClientsCount] * S.[BulletinsCount], 0)) AS [NewSearchPortfoliosTransactionsCount],
    SUM(IIF(S.[BatchType] = 3, S.[ClientsCount] * S.[BulletinsCount], 0)) AS [UpdatePortfoliosTransactionsCount],
    SUM(IIF(S.[BatchType] = 4, S.[ClientsCount] * S.[BulletinsCount], 0)) AS [UpdateWithResultsPortfoliosTransactionsCount],
    SUM(IIF(S.[BatchType] = 5, S.[ClientsCount] * S.[BulletinsCount], 0)) AS [ClientListPortfoliosTransactionsCount],
    SUM(IIF(S.[BatchType] = 6, S.[ClientsCount] * S.[BulletinsCount], 0)) AS [GeneratedPublicListPortfoliosTransactionsCount],
    
    SUM(IIF(S.[BatchType] = 4, S.[RestrictedClientsCount] * S.[BulletinsCount], 0)) AS [RestrictionPortfoliosTransactionsCount],
    SUM(IIF(S.[BatchType] = 4, S.[SanctionedClientsCount] * S.[BulletinsCount], 0)) AS [SanctionPortfoliosTransactionsCount],
    SUM(IIF(S.[BatchType] = 4, S.[PepClientsCount]        * S.[BulletinsCount], 0)) AS [PoliticallyExposedPortfoliosTransactionsCount],
    
    SUM(IIF(S.[BatchType] = 2, S.[ClientsCount], 0)) AS [NewSearchPortfoliosClientsCount],
    SUM(IIF(S.[BatchType] = 3, S.[ClientsCount], 0)) AS [UpdatePortfoliosClientsCount],
    SUM(IIF(S.[BatchType] = 4, S.[ClientsCount], 0)) AS [UpdateWithResultsPortfoliosClientsCount],
    SUM(IIF(S.[BatchType] = 5, S.[ClientsCount], 0)) AS [ClientListPortfoliosClientsCount],
    SUM(IIF(S.[BatchType] = 6, S.[ClientsCount], 0)) AS [GeneratedPublicListPortfoliosClientsCount],
    
    SUM(IIF(S.[BatchType] = 4, S.[RestrictedClientsCount], 0)) AS [RestrictionPortfoliosClientsCount],
    SUM(IIF(S.[BatchType] = 4, S.[SanctionedClientsCount], 0)) AS [SanctionPortfoliosClientsCount],
    SUM(IIF(S.[BatchType] = 4, S.[PepClientsCount],        0)) AS [PoliticallyExposedPortfoliosClientsCount]
FROM
    [dbo].[SearchPortfolios] S
WHERE
    ({0} = S.[TenantId] OR {0} IS NULL) AND
    S.[CreationTime] >= {1} AND S.[CreationTime] < {2}
GROUP BY
    S.[TenantId]
FOR JSON AUTO;";
            
            // Fills the LdiPortfolioBatchControlUsage instance it is handed rather than returning
            // a new one. FOR JSON AUTO turns the result rows into a JSON array of objects keyed by
            // the column aliases, and those aliases are the same names as the properties set in
            // the LINQ projection below.
            var map = new Action<DbDataReader, LdiPortfolioBatchControlUsage>((rd, usage) =>
            {
                // The JSON text is read from the first column of the current row.
                var jsonString = rd.GetString(0);
                var usageJson = jsonString.FromJsonString<LdiPortfolioBatchControlUsage[]>();
                // An empty result, meaning no usage in the range, leaves the zero counts.
                if ((usageJson?.Length ?? 0) == 0)
                    return;
                // Reflection copies every public property of the first deserialised element onto
                // the target, so the copy follows the type's property list without per-field code;
                // any further elements are not used.
                foreach (var prop in typeof(LdiPortfolioBatchControlUsage).GetProperties())
                    prop.SetValue(usage, prop.GetValue(usageJson![0]));
            });
            
            return await DbContextProvider.GetDbContext().FromSqlAsyncAs<LdiPortfolioBatchControlUsage>(sql, tenantId, from, to, isJson: true, map: map);
        }

        /// <summary>
        /// Portfolio batch usage per tenant within [from, to), filtered and paged.
        /// </summary>
        public async Task<PagedResultDto<LdiPortfolioBatchControlUsage>> GetPagedPortfolioBatchControlUsageAndCount(DateTime from, DateTime to, int? tenantId,
            OfacPortfolioType? ofac, AbiPortfolioType? abi, TplPortfolioType? tpl, string filter, string sort, int skipCount, int maxResultCount)
        {
            var context = await GetDbContextAsync();
            // Same half-open window and the same rule as the SQL version: a null tenantId keeps
            // portfolios of every tenant.
            var portfolios = context.SearchPortfolios.Where(s => (tenantId == null || s.TenantId == tenantId) && s.CreationTime >= from && s.CreationTime < to);
            // Each portfolio-type filter is skipped when its argument is null or All, so only the
            // values actually given narrow the query; for example ofac set and abi All filters by
            // OfacDownload alone.
            if (ofac.HasValue && ofac != OfacPortfolioType.All)
                portfolios = portfolios.Where(s => s.OfacDownload == ofac);
            if (abi.HasValue && abi != AbiPortfolioType.All)
                portfolios = portfolios.Where(s => s.Abi == abi);
            if (tpl.HasValue && tpl != TplPortfolioType.All)
                portfolios = portfolios.Where(s => s.Tpl == tpl);
            // A non-null filter keeps a portfolio only if a tenant row with its TenantId exists
            // and that tenant's TenancyName or Name contains the text; other portfolios drop out.
            if (filter != null)
                portfolios = portfolios.Where(s => context.Tenants.Any(t => t.Id == s.TenantId && (t.TenancyName.Contains(filter) || t.Name.Contains(filter))));

            // The same sums as the T-SQL above, one row per tenant.
            var query = portfolios.GroupBy(s => s.TenantId).Select(g => new LdiPortfolioBatchControlUsage
            {
                TenantId = g.Key,
                NewSearchPortfoliosCount = g.Sum(s => s.BatchType == 2 ? s.ClientsCount : 0),
                UpdatePortfoliosCount = g.Sum(s => s.BatchType == 3 ? s.ClientsCount : 0),
                UpdateWithResultsPortfoliosCount = g.Sum(s => s.BatchType == 4 ? s.ClientsCount : 0),
                ClientListPortfoliosCount = g.Sum(s => s.BatchType == 5 ? s.ClientsCount : 0),
                GeneratedPublicListPortfoliosCount = g.Sum(s => s.BatchType == 6 ? s.ClientsCount : 0),
                DailyReportPortfoliosCount = g.Sum(s => s.BatchType == 7 ? s.ClientsCount : 0),
                ReportGenerationPortfolios = g.Sum(s => s.BatchType == 8 ? s.ClientsCount : 0),
                NewSearchPortfoliosTransactionsCount = g.Sum(s => s.BatchType == 2 ? s.ClientsCount * s.BulletinsCount : 0),
                UpdatePortfoliosTransactionsCount = g.Sum(s => s.BatchType == 3 ? s.ClientsCount * s.BulletinsCount : 0),
                UpdateWithResultsPortfoliosTransactionsCount = g.Sum(s => s.BatchType == 4 ? s.ClientsCount * s.BulletinsCount : 0),
                ClientListPortfoliosTransactionsCount = g.Sum(s => s.BatchType == 5 ? s.ClientsCount * s.BulletinsCount : 0),
                GeneratedPublicListPortfoliosTransactionsCount = g.Sum(s => s.BatchType == 6 ? s.ClientsCount * s.BulletinsCount : 0),
                RestrictionPortfoliosTransactionsCount = g.Sum(s => s.BatchType == 4 ? s.RestrictedClientsCount * s.BulletinsCount : 0),
                SanctionPortfoliosTransactionsCount = g.Sum(s => s.BatchType == 4 ? s.SanctionedClientsCount * s.BulletinsCount : 0),
                PoliticallyExposedPortfoliosTransactionsCount = g.Sum(s => s.BatchType == 4 ? s.PepClientsCount * s.BulletinsCount : 0),
                NewSearchPortfoliosClientsCount = g.Sum(s => s.BatchType == 2 ? s.ClientsCount : 0),
                UpdatePortfoliosClientsCount = g.Sum(s => s.BatchType == 3 ? s.ClientsCount : 0),
                UpdateWithResultsPortfoliosClientsCount = g.Sum(s => s.BatchType == 4 ? s.ClientsCount : 0),
                ClientListPortfoliosClientsCount = g.Sum(s => s.BatchType == 5 ? s.ClientsCount : 0),
                GeneratedPublicListPortfoliosClientsCount = g.Sum(s => s.BatchType == 6 ? s.ClientsCount : 0),
                RestrictionPortfoliosClientsCount = g.Sum(s => s.BatchType == 4 ? s.RestrictedClientsCount : 0),
                SanctionPortfoliosClientsCount = g.Sum(s => s.BatchType == 4 ? s.SanctionedClientsCount : 0),
                PoliticallyExposedPortfoliosClientsCount = g.Sum(s => s.BatchType == 4 ? s.PepClientsCount : 0)
            });

            // Counts the grouped query, which is the number of tenants with at least one matching
            // portfolio, before Skip and Take, so the total does not depend on the page requested.
            var count = await query.CountAsync();
            // sort is a System.Linq.Dynamic.Core expression over the projected properties, such as
            // "SanctionPortfoliosClientsCount desc"; null or blank falls back to TenantId, which
            // is unique per group. With skipCount 20 and maxResultCount 10 the page holds the 21st
            // to 30th tenant in that order.
            var items = await query.OrderBy(string.IsNullOrWhiteSpace(sort) ? "TenantId" : sort).Skip(skipCount).Take(maxResultCount).ToListAsync();
            return new PagedResultDto<LdiPortfolioBatchControlUsage>(count, items);
        }

        /// <summary>
        /// Query and service-error counts within [from, to); a null tenant id covers every tenant.
        /// </summary>
        public async Task<LdiServiceUsageSummary> GetServiceUsage(DateTime from, DateTime to, int? tenantId)
        {
            // The window and tenant rule are applied once here; each CountAsync below then runs
            // its own query over this filtered set.
            var usages = GetAll().Where(u => (tenantId == null || u.TenantId == tenantId) && u.CreationTime >= from && u.CreationTime < to);

            // A tracked service call that did not end as available is a service error.
            return new LdiServiceUsageSummary
            {
                QueryCounts = await usages.CountAsync(),
                ServiceErrors = await usages.CountAsync(u => u.IsSuccessSearch && u.Availability != Resources.Successful)
            };
        }
    }
}
