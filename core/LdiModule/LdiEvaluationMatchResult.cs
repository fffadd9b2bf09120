/*
 * Finds the sources behind the matches of a set of evaluations in two queries. The first reads the
 * distinct source names of the tenant's matches. The second loads the host sources with those
 * names that are shared or belong to the tenant, as HostSourceDto sorted by kind and order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule
{
    public static class LdiEvaluationMatchResult
    {
        /// <summary>
        /// The sources, by source kind, of the matches of the first <paramref name="count"/>
        /// evaluations.
        /// </summary>
        public static Task<List<HostSourceDto>> GetSourcesBySourceKindAsync(ComplianceDbContext context, int tenantId, Evaluation[] evaluations, int count)
        {
            // A zero count returns an empty list without touching the database; a count above the
            // array length takes every evaluation. With 5 evaluations and count 3, the first three
            // ids are queried.
            if (count == 0)
                return Task.FromResult(new List<HostSourceDto>());

            return GetSourcesAsync(context, tenantId, evaluations.Take(count).Select(x => x.Id).ToArray());
        }

        private static async Task<List<HostSourceDto>> GetSourcesAsync(ComplianceDbContext context, int tenantId, long[] evaluationIds)
        {
            // The stored Source is read whole and its SourceName taken in memory; Distinct keeps
            // each name once.
            var sourceNames = (await context.EvaluationMatches
                    .Where(x => x.TenantId == tenantId && evaluationIds.Contains(x.EvaluationId))
                    .Select(x => x.Source)
                    .ToListAsync())
                .Select(x => x?.SourceName)
                .Distinct()
                .ToArray();

            // A null TenantId marks a shared source, so both shared and tenant sources with a
            // wanted name come back, sorted by KindId then Order.
            return await context.HostSources
                .Where(x => (x.TenantId == null || x.TenantId == tenantId) && sourceNames.Contains(x.SourceName))
                .OrderBy(x => x.KindId)
                .ThenBy(x => x.Order)
                .Select(x => new HostSourceDto { Id = x.Id, Name = x.Name, SourceName = x.SourceName, FriendlyName = x.FriendlyName })
                .ToListAsync();
        }
    }
}
