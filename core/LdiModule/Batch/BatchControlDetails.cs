/*
 * Detail view of a batch control combining its list entry, latest run record, cron schedule and
 * segment field list.
 */
using System.Collections.Generic;
using Peltafen.Compliance.Data.Segments;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class BatchControlDetails
    {
        public BatchControlConfigListDto Config { get; set; }
        public BatchControlRecord Latest { get; set; }
        public BatchControlConfigScheduleDto Schedule { get; set; }
        public List<SegmentDto> Fields { get; set; }
    }
}
