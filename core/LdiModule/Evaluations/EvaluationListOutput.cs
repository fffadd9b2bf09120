/*
 * One list of evaluation entities, with TotalCount carried beside the items.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
    public class EvaluationListOutput
    {
        public int TotalCount { get; set; }
        public List<Evaluation> Items { get; set; }
    }
}
