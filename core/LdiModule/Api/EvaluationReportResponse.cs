/*
 * Report response carrying an evaluation, its clob data, the matching hits and a JSON text form of
 * the evaluation.
 */
using System.Collections.Generic;
using Peltafen.Compliance.LdiModule.SearchEngines;

namespace Peltafen.Compliance.LdiModule.Api
{
    public class EvaluationReportResponse
    {
        public Evaluation Evaluation { get; set; }

        public EvaluationClobData EvaluationClobData { get; set; }

        public List<Hit> EvaluationMatches { get; set; }

        public string JsonEvaluation { get; set; }
    }
}
