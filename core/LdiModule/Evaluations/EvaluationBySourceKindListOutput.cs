/*
 * Evaluation list output extended with a list of sources.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
    public class EvaluationBySourceKindListOutput : EvaluationListOutput
    {
        public List<HostSourceDto> SourceList { get; set; }
    }
}
