namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// A person row read from the Hespe source during a batch control run.
    /// </summary>
    public class HespeData : PersonControlRecord
    {
        public long? BatchControlConfigId { get; set; }
        public bool? RequiresEvaluation { get; set; }
        public bool? RequiresExport { get; set; }
        public string FieNo { get; set; }
        public string FieNit { get; set; }
        public string Consecutivo { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// The Alpha3 code of the person's country.
        /// </summary>
        public string Pais { get; set; }
        /// <summary>
        /// The source the person was found in.
        /// </summary>
        public string Fuente { get; set; }
    }
}
