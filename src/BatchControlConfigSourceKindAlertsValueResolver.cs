/*
 * An AutoMapper resolver that rebuilds a batch control's per-source-kind alert rows from the edit
 * input whenever that input is mapped onto BatchControlConfig.
 */
using AutoMapper;
using System.Collections.Generic;
using System.Linq;
using Peltafen.Compliance.LdiModule.Alerts;
using Peltafen.Compliance.LdiModule.Batch;

namespace Peltafen.Compliance.LdiModule
{
    internal class BatchControlConfigSourceKindAlertsValueResolver : IValueResolver<BatchControlConfigEditInput, BatchControlConfig, ICollection<SourceKindBatchControl>>
    {
        public ICollection<SourceKindBatchControl> Resolve(BatchControlConfigEditInput source, BatchControlConfig destination, ICollection<SourceKindBatchControl> destMember, ResolutionContext context)
        {
            // One row for each source kind chosen, with the alert settings given for that kind.
            var items = source.SourceKindAlertConfiguration?.Items ?? new List<SourceKindAlertConfigItem>();
            // One row for each entry in Sources, so two sources of the same kind give two rows.
            // Only the first alert item of a kind is used, and a kind with no item gets a blank
            // one, which leaves its alert fields at their defaults. The existing destination
            // collection is not read; the new list takes its place.
            return source.Sources
                .Select(s => new { s.HostSourceKindID, Alert = items.FirstOrDefault(i => i.KindId == s.HostSourceKindID) ?? new SourceKindAlertConfigItem() })
                .Select(s => new SourceKindBatchControl()
                {
                    KindId = s.HostSourceKindID,
                    Email = s.Alert.Email,
                    MilestoneAccumulator = s.Alert.MilestoneAccumulator,
                    MilestoneLimit = s.Alert.MilestoneLimit,
                    MilestonePeriod = s.Alert.MilestonePeriod,
                    MilestonePercent = s.Alert.MilestonePercent
                })
                .ToList();
        }
    }
}
