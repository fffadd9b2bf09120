/*
 * ByRange and ByDateNovedad take implicit values 0 and 1 from declaration order; reordering them
 * changes the values.
 */
namespace Peltafen.Compliance.LdiModule.Batch
{
    public enum TipoProcesoBatch
    {
        ByRange,
        ByDateNovedad
    }
}
