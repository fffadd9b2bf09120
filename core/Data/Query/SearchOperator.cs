/*
 * Comparisons a column term can use: equality, or membership in a set of values.
 */
namespace Peltafen.Compliance.Data.Query
{
    public enum SearchOperator
    {
        EqualTo,
        In
    }
}
