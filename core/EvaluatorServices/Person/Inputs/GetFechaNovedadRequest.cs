namespace Peltafen.Compliance.EvaluatorServices.Person.Inputs
{
    /// <summary>
    /// Request for the date of the last change of a data source.
    /// </summary>
    public class GetFechaNovedadRequest
    {
        public int Page { get; set; }
        public int Size { get; set; }
        public bool Asc { get; set; }
        public bool CountView { get; set; }
        public int NumTipoDocumento { get; set; }
        public bool VisualizaFuentesProvisionales { get; set; }
        public int NumEstado { get; set; }
    }
}
