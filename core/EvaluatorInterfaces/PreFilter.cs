using System.Collections.Generic;
using System.Linq;
using Peltafen.Compliance.LdiModule.Batch;

namespace Peltafen.Compliance.EvaluatorInterfaces
{
    /// <summary>
    /// The parameters one candidate row is evaluated with.
    /// </summary>
    public class PreFilter
    {
        public PreFilter(IDictionary<string, object> row)
        {
            Row = row;
        }

        /// <summary>
        /// The row being evaluated: the candidate, then the result of each evaluator in turn.
        /// </summary>
        public IDictionary<string, object> Row { get; }

        public SourceType[] Sources { get; private set; } = new SourceType[0];

        public Dictionary<string, string> Parameters { get; private set; } = new Dictionary<string, string>();

        public List<IQueryParamExtention> Extentions { get; private set; } = new List<IQueryParamExtention>();

        public PreFilter AddExtentions(SourceType[] sources)
        {
            Sources = Sources.Concat(sources).ToArray();
            return this;
        }

        public PreFilter Append(string key, string value)
        {
            Parameters[key] = value;
            return this;
        }

        /// <summary>
        /// Adds a query parameter; a null parameter adds nothing.
        /// </summary>
        public PreFilter Append(IQueryParamExtention extention)
        {
            if (extention != null)
                Extentions.Add(extention);
            return this;
        }

        /// <summary>
        /// The same parameters for another row.
        /// </summary>
        public PreFilter For(IDictionary<string, object> row)
        {
            return new PreFilter(row) { Sources = Sources, Parameters = Parameters, Extentions = Extentions };
        }
    }
}
