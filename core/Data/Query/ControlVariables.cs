using System.Collections.Generic;

namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// The variable values of a query control.
    /// </summary>
    public class ControlVariables
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Set(string name, object value)
        {
            values[name] = value;
        }
    }
}
