using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Collections.Extensions;
using Abp.Dependency;
using Abp.EntityFrameworkCore;
using Abp.Timing;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Data.Evaluation.Fields;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.EvaluatorInterfaces;
using Peltafen.Compliance.ExtensionMethods;
using Peltafen.Compliance.LdiModule.Batch;
using Peltafen.Compliance.LdiModule.Settings;
using Peltafen.Compliance.LdiModule;

namespace Peltafen.Compliance.Evaluators.PersonEvaluator
{
    /// <summary>
    /// Logs each match of a batch control in the database: an evaluation of the person and the
    /// alert of the control for the source kind that matched.
    /// </summary>
    public class LogDbEvaluator : IEvaluator, ITransientDependency
    {
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public IDbContextProvider<ComplianceDbContext> DbContextProvider { get; set; }

        /// <summary>
        /// A field without a name is the id of the batch control the matches are logged for.
        /// </summary>
        public LogDbEvaluator AddField(AttrValueLiteral field, string name = null)
        {
            fields[name ?? "ControlConfigId"] = field.Value;
            return this;
        }

        public IEvaluatorQuery BuildQuery(IEnumerable<IQueryParamExtention> extentions)
        {
            return null;
        }

        public async IAsyncEnumerable<IDictionary<string, object>> EvaluateAsync(IDictionary<string, ElasticSeachSettings> settings, PreFilter preFilter)
        {
            var row = new Dictionary<string, object>(preFilter.Row);
            foreach (var field in fields)
                row[field.Key] = field.Value;
            if (row.TryGetValue("source", out var source))
            {
                var db = DbContextProvider.GetDbContext();
                var configId = Convert.ToInt64(fields["ControlConfigId"]);
                var kindId = Convert.ToInt32(row["kindId"]);
                var config = await db.Set<BatchControlConfig>().FindAsync(configId);
                var evaluation = new Evaluation
                {
                    TenantId = config.TenantId,
                    CandidatTenantId = config.TenantId,
                    CandidatClientId = long.TryParse(row.GetOrDefault("id").GetRawString(), out var clientId) ? clientId : null,
                    UserId = config.CreatorUserId ?? 0,
                    EvaluatedOn = Clock.Now,
                    Name = row.GetOrDefault("nombre").GetRawString(),
                    DocumentNumber = row.GetOrDefault("fieNo").GetRawString(),
                    HostName = source.GetRawString(),
                    MatchesCount = 1
                };
                await db.AddAsync(evaluation);
                // The person's name is kept in the evaluation's data row, under the evaluation's
                // own id, where the treatment of the alert reads the client's name.
                await db.SaveChangesAsync();
                evaluation.EvaluationClobData = new EvaluationClobData { Id = evaluation.Id, TenantId = config.TenantId, CandidatClientName = evaluation.Name };
                // The alert settings of the control for the kind are copied onto the alert.
                var kindControl = await db.Set<SourceKindBatchControl>()
                    .FirstOrDefaultAsync(k => k.BatchControlConfigId == configId && k.KindId == kindId);
                if (kindControl != null)
                    await db.AddAsync(new SourceKindBatchControlAlert
                    {
                        Id = Guid.NewGuid().ToString(),
                        SourceKindBatchControlId = kindControl.Id,
                        Evaluation = evaluation,
                        KindId = kindId,
                        Email = kindControl.Email,
                        LastAlertDate = Clock.Now,
                        MilestoneAccumulator = kindControl.MilestoneAccumulator,
                        MilestoneLimit = kindControl.MilestoneLimit,
                        MilestonePeriod = kindControl.MilestonePeriod,
                        MilestonePercent = kindControl.MilestonePercent
                    });
                row["HasAlert"] = true;
            }
            yield return row;
        }
    }
}
