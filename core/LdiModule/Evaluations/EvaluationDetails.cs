using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
    /// <summary>
    /// One evaluation with the latest earlier evaluations of the same user.
    /// </summary>
    public class EvaluationDetails : EvaluationDto
    {
        public List<EvaluationDto> Prevs { get; set; }
    }
}
