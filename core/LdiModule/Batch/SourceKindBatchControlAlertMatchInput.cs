/*
 * Subject data for an alert match: CandidatClientId, IdExternal, IdInternal, BirthDateValue and
 * NameValue; any of them may be null.
 */
using System;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class SourceKindBatchControlAlertMatchInput
    {
        public long? CandidatClientId { get; set; }
        public string IdExternal { get; set; }
        public DateTime? BirthDateValue { get; set; }
        public string NameValue { get; set; }
        public long? IdInternal { get; set; }
    }
}
