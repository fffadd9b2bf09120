/*
 * AutoMapper value resolver that wraps a single SourceKindBatchControlAlert into a
 * SourceKindAlertConfig holding exactly one item, for the alert's DTO.
 */
using AutoMapper;
using Peltafen.Compliance.LdiModule.Alerts;
using Peltafen.Compliance.LdiModule.Batch;
using Peltafen.Compliance.Shared;

namespace Peltafen.Compliance.LdiModule
{
    internal class SourceKindBatchControlAlertDtoConfigurationValueResolver : IValueResolver<SourceKindBatchControlAlert, SourceKindBatchControlAlertDto, SourceKindAlertConfig>
    {
        public SourceKindAlertConfig Resolve(SourceKindBatchControlAlert source, SourceKindBatchControlAlertDto destination, SourceKindAlertConfig destMember, ResolutionContext context)
        {
            // LastAlertDate is formatted with the shared default datetime format, or replaced by a
            // fixed placeholder text when the alert was never sent. The other fields are copied
            // unchanged.
            var matchAlert = new SourceKindAlertConfigItem()
            {
                KindId = source.KindId,
                Email = source.Email,
                LastAlertDate = source.LastAlertDate.HasValue ? source.LastAlertDate.Value.ToString(EFormatCollections.Default.DatetimeFormat) : "Não notificado",
                MilestoneAccumulator = source.MilestoneAccumulator,
                MilestoneLimit = source.MilestoneLimit,
                MilestonePercent = source.MilestonePercent,
                MilestonePeriod = source.MilestonePeriod
            };

            // Items is an array with exactly one element, so callers see the same shape as the
            // collection-based resolvers.
            return new SourceKindAlertConfig() { Items = new SourceKindAlertConfigItem[] { matchAlert } };
        }
    }
}
