using System;
using System.Threading.Tasks;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public partial class BatchExporterAsyncBackgroundJob
    {
        /// <summary>
        /// The data models of the run that the export template of the given model type reads.
        /// </summary>
        private Task<object> GetSourceModels(BatchControlRecord batchControlRecord, string modelType)
        {
            throw new NotImplementedException("Batch controls");
        }
    }
}
