/*
 * Input linking an export configuration, by id and edit data, to a batch control by id, with a
 * name.
 */
using Peltafen.Compliance.Data.Export;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class BatchControlExportConfigurationEditInput
    {
        public long ExportConfigurationId { get; set; }
        public ExportConfigurationEditDto ExportConfiguration { get; set; }
        public long ControlId { get; set; }
        public string Name { get; set; }
    }
}
