using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class PersonControlRecordDto : EntityDto<long>
    {
    }
}
