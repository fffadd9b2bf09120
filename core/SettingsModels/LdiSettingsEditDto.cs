/*
 * Host-level LDI settings form, wrapping only the search connection settings.
 */
namespace Peltafen.Compliance.SettingsModels
{
    public class LdiSettingsEditDto
    {
        public ElasticSearchSettingsEditDto Elastic { get; set; }
    }
}
