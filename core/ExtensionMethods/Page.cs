using System.Collections.Generic;

namespace Peltafen.Compliance.ExtensionMethods
{
    /// <summary>
    /// One page of a sequence read in pages, with its zero-based index.
    /// </summary>
    public class Page<T>
    {
        public IList<T> List { get; set; }
        public int Index { get; set; }
    }
}
