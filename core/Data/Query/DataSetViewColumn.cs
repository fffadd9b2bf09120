/*
 * Carries a column's owner, source property, type, alias, expression and display or aggregation
 * flags; nothing here computes or checks them.
 */
namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// A column of a data set view or segment.
    /// </summary>
    public class DataSetViewColumn
    {
        public string Owner { get; set; }

        public string Name { get; set; }

        public DataSetViewColumnType Type { get; set; }

        public PropertyInfoKind PropertyInfoKind { get; set; }

        public DatabaseObjectPropertyInfo DatabaseObjectPropertyInfo { get; set; }

        public string Options { get; set; }

        /// <summary>
        /// None leaves the column as it is; Count is the only other modifier.
        /// </summary>
        public DataSetViewColumnModifiers Modifier { get; set; }

        public string Alias { get; set; }

        public bool IsTracked { get; set; }

        /// <summary>
        /// IsDefault and IsAggregated are nullable, so an unset flag can be told apart from false.
        /// </summary>
        public bool? IsDefault { get; set; }

        public bool? IsAggregated { get; set; }

        public bool WithAggregateCount { get; set; }

        public bool MakeDistribution { get; set; }

        public bool IsHighlighted { get; set; }

        public string ColumnExpr { get; set; }

        public bool IsKey { get; set; }
    }
}
