using System.Collections.Generic;
using System.Linq;
using Nest;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// Call shapes of the search descriptors that NEST 7.17 offers in another form.
    /// </summary>
    public static class NestExtensions
    {
        public static BoolQueryDescriptor<T> Filter<T>(this BoolQueryDescriptor<T> descriptor, IEnumerable<QueryContainer> queries) where T : class
        {
            return descriptor.Filter(queries.ToArray());
        }

        public static SearchDescriptor<T> Source<T>(this SearchDescriptor<T> descriptor, ISourceFilter filter) where T : class
        {
            return descriptor.Source(_ => filter);
        }
    }
}
