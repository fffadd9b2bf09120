namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// An authority (officer) of a company in the IGJ registry, as indexed in the search cluster.
    /// </summary>
    public class IgjAutoridad
    {
        public string Id { get; set; }

        public string Identificacion { get; set; }

        public string TipoIdentificacion { get; set; }

        public string NumeroCorrelativo { get; set; }
    }
}
