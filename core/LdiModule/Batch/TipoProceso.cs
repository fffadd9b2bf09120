/*
 * Two process modes, Lazy and FindAll, with implicit values 0 and 1 in declaration order.
 */
namespace Peltafen.Compliance.LdiModule.Batch
{
    public enum TipoProceso
    {
        Lazy,
        FindAll
    }
}
