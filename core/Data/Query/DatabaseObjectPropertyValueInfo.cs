/*
 * Holds a property's Min and Max as strings, whatever its type, plus an expression.
 */
namespace Peltafen.Compliance.Data.Query
{
    public class DatabaseObjectPropertyValueInfo
    {
        public string Min { get; set; }

        public string Max { get; set; }

        public string Expression { get; set; }
    }
}
