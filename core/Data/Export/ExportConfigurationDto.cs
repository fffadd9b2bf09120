/*
 * Export configuration data with a long Id, a name and an optional model type.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.Data.Export
{
    public class ExportConfigurationDto : EntityDto<long>
    {
        public string Name { get; set; }
        public int? ModelTypeId { get; set; }
    }
}
