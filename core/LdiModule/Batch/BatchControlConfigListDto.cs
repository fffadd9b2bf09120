/*
 * List entry for a batch control configuration: id, name and a completeness flag.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class BatchControlConfigListDto : EntityDto<long>
    {
        public string Name { get; set; }
        public bool IsConfigurationComplete { get; set; }
    }
}
