using System.Collections.Generic;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
    /// <summary>
    /// The source material part of an evaluation's detail screen.
    /// </summary>
    public class EvaluationDetailsBulletins
    {
        /// <summary>
        /// The stored request JSON, parsed.
        /// </summary>
        public object Data { get; set; }
        public List<EvaluationBulletin> Bulletins { get; set; }
        public List<object> Excels { get; set; }
        public string[] HwpFiles { get; set; }
        public string Content { get; set; }
        public bool IsEvaluationfilExist { get; set; }
    }
}
