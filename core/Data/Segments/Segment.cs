using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Peltafen.Compliance.Data.Query;

namespace Peltafen.Compliance.Data.Segments
{
    /// <summary>
    /// A segment: a part of a database object picked out by search conditions.
    /// </summary>
    public class Segment : Entity<long>
    {
        /// <summary>
        /// The ids of the rule groups the segment was built from, separated by spaces.
        /// </summary>
        public string Criteria { get; set; }

        /// <summary>
        /// The people of the segment, as JSON: each field with the values it may take, e.g.
        /// {"fieNo":["1001","1002"]}.
        /// </summary>
        public string Filter { get; set; }

        [NotMapped]
        public DatabaseObject Owner { get; set; }

        [NotMapped]
        public Stack<SearchCondition> Conditions { get; set; } = new Stack<SearchCondition>();

        [NotMapped]
        public List<DataSetViewColumn> Columns { get; set; } = new List<DataSetViewColumn>();

        /// <summary>
        /// The evaluator that keeps only the people of this segment.
        /// </summary>
        public SegmentEvaluatorBuilder GetEvaluator()
        {
            if (!string.IsNullOrWhiteSpace(Filter))
                foreach (var field in JsonSerializer.Deserialize<Dictionary<string, string[]>>(Filter))
                    Conditions.Push(new SearchCondition(field.Key, SearchOperator.In, field.Value));
            return new SegmentEvaluatorBuilder(Conditions.ToList());
        }
    }
}
