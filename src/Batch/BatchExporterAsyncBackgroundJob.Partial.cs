using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public partial class BatchExporterAsyncBackgroundJob
    {
        /// <summary>
        /// The data models of the run that the export template of the given model type reads: the
        /// run's person rows stored as that type (e.g. "HespeData").
        /// </summary>
        private async Task<object> GetSourceModels(BatchControlRecord batchControlRecord, string modelType)
        {
            return await XComplianceDb.Set<PersonControlRecord>()
                .Where(p => p.ControlRecordId == batchControlRecord.Id && EF.Property<string>(p, "Discriminator") == modelType)
                .OrderBy(p => p.Id).ToListAsync();
        }
    }
}
