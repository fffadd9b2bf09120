namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// Detail record of a hit: the gateway's fields as it sends them, and the names the UI reads,
    /// filled from them.
    /// </summary>
    public class MoreInformationDto
    {
        public string documentoiddatasource { get; set; }

        public string documentoorigen { get; set; }

        public string etiquetas { get; set; }

        public string bulletinId { get; set; }

        public string idDataSource { get; set; }

        public string documentSource { get; set; }

        public string documentSourceId { get; set; }

        public string labels { get; set; }

        public string sourceId { get; set; }
    }
}
