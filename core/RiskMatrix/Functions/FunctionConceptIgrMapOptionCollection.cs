using System.Collections.Generic;

namespace Peltafen.Compliance.RiskMatrix.Functions
{
    /// <summary>
    /// The IGR map options of a concept: the grade given to each option value.
    /// </summary>
    public class FunctionConceptIgrMapOptionCollection : Dictionary<string, int>
    {
    }
}
