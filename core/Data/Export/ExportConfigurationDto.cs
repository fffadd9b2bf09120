using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.Data.Export
{
    public class ExportConfigurationDto : EntityDto<long>
    {
    }
}
