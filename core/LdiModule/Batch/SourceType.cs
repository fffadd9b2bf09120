/*
 * Source types with explicit, non-consecutive values; keep each number as it is, since it may be
 * stored or compared.
 */
namespace Peltafen.Compliance.LdiModule.Batch
{
    public enum SourceType
    {
        List1 = 1,
        Hespe2 = 2,
        Hist3 = 3,
        Lan7 = 7,
        Faost10 = 10,
        Snava12 = 12
    }
}
