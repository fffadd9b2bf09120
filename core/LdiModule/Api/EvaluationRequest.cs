namespace Peltafen.Compliance.LdiModule.Api
{
    public class EvaluationRequest
    {
        /// <summary>
        /// Identifies the evaluated subject; its last evaluation is the one compared.
        /// </summary>
        public string IdToCheck { get; set; }

        public string Name { get; set; }

        public bool PerformCacheNow { get; set; }
    }
}
