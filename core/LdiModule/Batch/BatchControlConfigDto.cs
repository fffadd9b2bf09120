/*
 * Read shape of a batch control configuration. It holds the identity, name and description, the
 * segment by name and id, an enabled flag, an availability window whose end may be null, the
 * source type and the alert configuration per source kind.
 */
using System;
using Abp.Application.Services.Dto;
using Peltafen.Compliance.LdiModule.Alerts;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class BatchControlConfigDto : EntityDto<long>
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Segment { get; set; }
        public long SegmentId { get; set; }
        public DateTime CreationTime { get; set; }
        public bool IsEnabled { get; set; }
        public DateTime AvailableFrom { get; set; }
        public DateTime? AvailableUntil { get; set; }
        public SourceType SourceType { get; set; }
        public SourceKindAlertConfig SourceKindAlertConfiguration { get; set; }
    }
}
