namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// A company of the IGJ registry, as indexed in the search cluster.
    /// </summary>
    public class IgjSociedad
    {
        public string Id { get; set; }

        public string NumeroCorrelativo { get; set; }
    }
}
