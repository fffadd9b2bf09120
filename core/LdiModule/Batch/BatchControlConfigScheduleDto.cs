namespace Peltafen.Compliance.LdiModule.Batch
{
    public class BatchControlConfigScheduleDto
    {
    }
}
