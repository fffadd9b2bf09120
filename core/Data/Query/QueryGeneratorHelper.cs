namespace Peltafen.Compliance.Data.Query
{
    public static class QueryGeneratorHelper
    {
        /// <summary>
        /// The SQL expression that reads the column's value.
        /// </summary>
        public static string BuildDataSetViewColumnExpression(DataSetViewColumn column)
        {
            return $"\"{column.DatabaseObjectPropertyInfo?.Name ?? column.Name}\"";
        }
    }
}
