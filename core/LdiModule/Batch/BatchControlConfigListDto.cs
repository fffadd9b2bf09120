using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class BatchControlConfigListDto : EntityDto<long>
    {
    }
}
