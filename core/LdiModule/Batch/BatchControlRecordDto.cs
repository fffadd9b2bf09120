/*
 * Run record of a batch control: its type, status message, execution time, processing time,
 * candidate and evaluated counts, per-person records and the search configuration used.
 */
using System;
using System.Collections.Generic;
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class BatchControlRecordDto : EntityDto<long>
    {
        public BatchControlType Type { get; set; }
        public string StatusResultMessage { get; set; }
        public TimeSpan ExecutionTime { get; set; }
        public DateTime? Processed { get; set; }
        public int CandidatesCount { get; set; }
        public int EvaluatedCount { get; set; }
        /// <summary>
        /// Starts as an empty list, so a record without people serializes as an empty collection
        /// rather than null.
        /// </summary>
        public ICollection<PersonControlRecordDto> PersonsControl { get; set; } = new List<PersonControlRecordDto>();
        public BatchSearchConfiguration BatchSearchConfiguration { get; set; }
    }
}
