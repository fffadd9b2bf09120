using System.Collections.Generic;

namespace Peltafen.Compliance.Errors
{
    public class ErrorCollection : List<Error>
    {
        public ErrorCollection()
        {
        }

        public ErrorCollection(IEnumerable<Error> errors)
            : base(errors)
        {
        }

        /// <summary>
        /// Instance form, so callers without System.Linq can ask whether any error was gathered.
        /// </summary>
        public bool Any()
        {
            return Count > 0;
        }
    }
}
