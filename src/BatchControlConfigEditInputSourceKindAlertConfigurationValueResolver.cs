/*
 * AutoMapper value resolver that fills the SourceKindAlertConfig member of a
 * BatchControlConfigEditInput from the SourceKindAlerts of a BatchControlConfig, with one item per
 * alert in source order. It uses the same conversion as the DTO resolver.
 */
using AutoMapper;
using System.Linq;
using Peltafen.Compliance.LdiModule.Alerts;
using Peltafen.Compliance.LdiModule.Batch;
using Peltafen.Compliance.Shared;

namespace Peltafen.Compliance.LdiModule
{
    internal class BatchControlConfigEditInputSourceKindAlertConfigurationValueResolver : IValueResolver<BatchControlConfig, BatchControlConfigEditInput, SourceKindAlertConfig>
    {
        public SourceKindAlertConfig Resolve(BatchControlConfig source, BatchControlConfigEditInput destination, SourceKindAlertConfig destMember, ResolutionContext context)
        {
            // Select throws if SourceKindAlerts is null, and an empty collection gives an empty
            // Items list. An alert with no LastAlertDate gets a fixed placeholder text; any other
            // date is formatted with the shared default datetime format. The other fields are
            // copied as they are.
            var configuration = source.SourceKindAlerts
                .Select(a => new SourceKindAlertConfigItem()
                {
                    KindId = a.KindId,
                    Email = a.Email,
                    LastAlertDate = a.LastAlertDate.HasValue ? a.LastAlertDate.Value.ToString(EFormatCollections.Default.DatetimeFormat) : "Não notificado",
                    MilestoneAccumulator = a.MilestoneAccumulator,
                    MilestoneLimit = a.MilestoneLimit,
                    MilestonePeriod = a.MilestonePeriod,
                    MilestonePercent = a.MilestonePercent
                })
                .ToList();

            return new SourceKindAlertConfig() { Items = configuration };
        }
    }
}
