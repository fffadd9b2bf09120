/*
 * Holds a segment's conditions and makes a new evaluator from them on each Build.
 */
using System.Collections.Generic;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.EvaluatorInterfaces;

namespace Peltafen.Compliance.Data.Segments
{
    /// <summary>
    /// Builds the evaluator of a segment.
    /// </summary>
    public class SegmentEvaluatorBuilder
    {
        private readonly List<SearchCondition> conditions;

        public SegmentEvaluatorBuilder(List<SearchCondition> conditions)
        {
            this.conditions = conditions;
        }

        public IEvaluator Build()
        {
            // The evaluator copies the column conditions when it is made. Later changes to the
            // list reach only later builds.
            return new SegmentEvaluator(conditions);
        }
    }
}
