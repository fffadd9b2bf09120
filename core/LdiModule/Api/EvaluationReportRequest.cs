/*
 * Request naming the id to check and whether results come back formatted as JSON.
 */
namespace Peltafen.Compliance.LdiModule.Api
{
    public class EvaluationReportRequest
    {
        public string IdToCheck { get; set; }

        public bool FormatResultsAsJson { get; set; }
    }
}
