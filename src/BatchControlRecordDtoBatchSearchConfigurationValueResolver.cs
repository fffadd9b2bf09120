/*
 * AutoMapper value resolver that turns the JSON text stored on a BatchControlRecord into the
 * BatchSearchConfiguration object of its DTO, using Newtonsoft.Json.
 */
using Abp.Extensions;
using AutoMapper;
using Newtonsoft.Json;
using Peltafen.Compliance.LdiModule.Batch;

namespace Peltafen.Compliance.LdiModule
{
    internal class BatchControlRecordDtoBatchSearchConfigurationValueResolver : IValueResolver<BatchControlRecord, BatchControlRecordDto, BatchSearchConfiguration>
    {
        public BatchSearchConfiguration Resolve(BatchControlRecord source, BatchControlRecordDto destination, BatchSearchConfiguration destMember, ResolutionContext context)
        {
            // Null or empty JSON maps to a null configuration and never reaches the deserializer.
            // Any other text must be valid JSON for the type.
            if (source.BatchSearchConfigurationJson.IsNullOrEmpty())
                return null;

            return JsonConvert.DeserializeObject<BatchSearchConfiguration>(source.BatchSearchConfigurationJson);
        }
    }
}
