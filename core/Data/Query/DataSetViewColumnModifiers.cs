/*
 * Modifiers a view column can carry: none, or a count.
 */
namespace Peltafen.Compliance.Data.Query
{
    public enum DataSetViewColumnModifiers
    {
        None,
        Count
    }
}
