/*
 * Commands for batch control jobs; a single member is defined.
 */
namespace Peltafen.Compliance.LdiModule.Batch.Jobs
{
    public enum LdiControlBatchCommand
    {
        ByConfigIdWithUpdateFullRecords
    }
}
