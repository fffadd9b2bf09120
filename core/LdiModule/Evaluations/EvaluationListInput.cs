/*
 * Input of the evaluation list. It offers optional result, deletion, date, service kind, id and
 * source kind filters, with SkipCount and MaxResultCount for paging. Unlike the other list inputs
 * it does not derive from PagedAndSortedResultRequestDto, so it carries no sorting.
 */
using System;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
    /// <summary>
    /// Filters and paging of the evaluation list; MaxResultCount 0 returns every row.
    /// </summary>
    public class EvaluationListInput
    {
        public int? SubjectTypeId { get; set; }
        public int? FinalResultId { get; set; }
        public int? SystemResultId { get; set; }
        public int? UserResultId { get; set; }
        public bool? IsDeleted { get; set; }
        public DateTime? EvaluateFrom { get; set; }
        public DateTime? EvaluateTo { get; set; }
        public int? ServiceKindId { get; set; }
        public long[] Ids { get; set; }
        public int[] SourceKindIds { get; set; }
        public int SkipCount { get; set; }
        public int MaxResultCount { get; set; }
    }
}
