/*
 * Column types known to views and data sets: Boolean and Number.
 */
namespace Peltafen.Compliance.Data.Query
{
    public enum DataSetViewColumnType
    {
        Boolean,
        Number
    }
}
