using Abp.Application.Services.Dto;
using Peltafen.Compliance.LdiModule.Alerts;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class SourceKindBatchControlAlertDto : EntityDto<string>
    {
        public SourceKindAlertConfig Configuration { get; set; }
    }
}
