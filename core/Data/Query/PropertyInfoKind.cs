/*
 * Tells whether a property is a plain value or a transposed column.
 */
namespace Peltafen.Compliance.Data.Query
{
    public enum PropertyInfoKind
    {
        Value,
        TransposedColumn
    }
}
