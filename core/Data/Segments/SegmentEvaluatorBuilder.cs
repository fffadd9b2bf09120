using Peltafen.Compliance.EvaluatorInterfaces;

namespace Peltafen.Compliance.Data.Segments
{
    /// <summary>
    /// Builds the evaluator of a segment.
    /// </summary>
    public abstract class SegmentEvaluatorBuilder
    {
        public abstract IEvaluator Build();
    }
}
