/*
 * Carries one person record of a control record, with its linked entity and whether it has an
 * alert.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class PersonControlRecordDto : EntityDto<long>
    {
        public long ControlRecordId { get; set; }
        public long EntityId { get; set; }
        public bool HasAlert { get; set; }
    }
}
