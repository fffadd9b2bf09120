/*
 * Arguments for the export job: the tenant, the requesting user, the batch run record and the
 * export configuration to apply.
 */
using Abp;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class BatchExporterArgs
    {
        public int TenantId { get; set; }
        public UserIdentifier User { get; set; }
        public long BatchControlRecordId { get; set; }
        public long ExportConfigurationId { get; set; }

    }
}
