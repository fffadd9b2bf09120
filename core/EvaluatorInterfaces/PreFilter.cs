using System;
using Peltafen.Compliance.LdiModule.Batch;

namespace Peltafen.Compliance.EvaluatorInterfaces
{
    /// <summary>
    /// The parameters one candidate row is evaluated with.
    /// </summary>
    public class PreFilter
    {
        public PreFilter AddExtentions(SourceType[] sources)
        {
            throw new NotImplementedException("Batch controls");
        }

        public PreFilter Append(string key, string value)
        {
            throw new NotImplementedException("Batch controls");
        }

        /// <summary>
        /// Adds a query parameter; a null parameter adds nothing.
        /// </summary>
        public PreFilter Append(IQueryParamExtention extention)
        {
            throw new NotImplementedException("Batch controls");
        }
    }
}
