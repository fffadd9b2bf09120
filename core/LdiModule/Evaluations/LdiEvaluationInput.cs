namespace Peltafen.Compliance.LdiModule.Evaluations
{
    /// <summary>
    /// Data of an evaluation screen to print. ClobData is the screen's JSON; the worker members
    /// feed the evaluation exporter.
    /// </summary>
    public class LdiEvaluationInput
    {
        public string ClobData { get; set; }
        public long WorkerId { get; set; }
        public long WorkerRequestId { get; set; }
        public WorkerBasicData WorkerBasicData { get; set; }
        public WorkerRequest WorkerRequest { get; set; }
        public string FinalConclusion { get; set; }
        public string[] FutbolTestModalities { get; set; }
        public string[] BoxersTestList { get; set; }
        public string[] SwimmersTestList { get; set; }
    }
}
