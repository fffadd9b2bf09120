using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.LdiModule.Batch
{
    /// <summary>
    /// The schedule of the batch control with this Id.
    /// </summary>
    public class BatchControlConfigScheduleInput : EntityDto<long>
    {
        public string Cron { get; set; }
    }
}
