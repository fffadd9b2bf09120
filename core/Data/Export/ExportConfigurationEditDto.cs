namespace Peltafen.Compliance.Data.Export
{
    /// <summary>
    /// An export template as edited on screen.
    /// </summary>
    public class ExportConfigurationEditDto
    {
    }
}
