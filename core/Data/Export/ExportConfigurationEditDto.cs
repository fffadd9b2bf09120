namespace Peltafen.Compliance.Data.Export
{
    /// <summary>
    /// An export template as edited on screen.
    /// </summary>
    public class ExportConfigurationEditDto
    {
        public string Name { get; set; }
        public int? ModelTypeId { get; set; }
        public string OutputDataConfig { get; set; }
    }
}
