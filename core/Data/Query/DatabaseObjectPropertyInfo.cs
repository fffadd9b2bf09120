/*
 * Describes a database object's property by name, type and kind, with optional limits and an
 * expression.
 */
namespace Peltafen.Compliance.Data.Query
{
    public class DatabaseObjectPropertyInfo
    {
        public string Name { get; set; }

        public DataSetViewColumnType Type { get; set; }

        public PropertyInfoKind PropertyInfoKind { get; set; }

        public DatabaseObjectPropertyValueInfo DatabaseObjectPropertyValueInfo { get; set; }
    }
}
