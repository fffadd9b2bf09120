/*
 * Filters rows in memory by a segment's column conditions. A row is kept only when each
 * condition's raw text matches the row's value for that column. Keeps is the single test, and both
 * BuildQuery and EvaluateAsync rely on it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Abp.Collections.Extensions;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.EvaluatorInterfaces;
using Peltafen.Compliance.ExtensionMethods;
using Peltafen.Compliance.LdiModule.Settings;

namespace Peltafen.Compliance.Data.Segments
{
    /// <summary>
    /// Keeps only the rows of the people of a segment: those that meet every column condition.
    /// </summary>
    public class SegmentEvaluator : IEvaluator
    {
        private readonly List<SearchCondition> conditions;

        public SegmentEvaluator(List<SearchCondition> conditions)
        {
            // Brackets and keywords are dropped here; with no conditions left, All is true and
            // every row is kept.
            this.conditions = conditions.Where(c => c.Column != null).ToList();
        }

        public bool Keeps(IDictionary<string, object> row)
        {
            return conditions.All(c =>
            {
                var value = row.GetOrDefault(c.Column).GetRawString();
                // For In the value is enumerated, and any element whose raw text equals the row's
                // value is a match.
                return c.Operator == SearchOperator.In
                    ? ((IEnumerable)c.Value).Cast<object>().Any(v => v.GetRawString() == value)
                    : c.Value.GetRawString() == value;
            });
        }

        public IEvaluatorQuery BuildQuery(IEnumerable<IQueryParamExtention> extentions)
        {
            return new EvaluatorQuery(null, Keeps);
        }

        public async IAsyncEnumerable<IDictionary<string, object>> EvaluateAsync(IDictionary<string, ElasticSeachSettings> settings, PreFilter preFilter)
        {
            // Yields the pre-filtered row itself or nothing, so the sequence has at most one item.
            if (Keeps(preFilter.Row))
                yield return preFilter.Row;
        }
    }
}
